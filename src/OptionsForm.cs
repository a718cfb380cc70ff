/*
 * Edits the tree of TileNode tiles under host.Controller.RootNode and the application settings
 * held in AppHost.Manager. The tile tree appears two ways: nodeTree, which RebuildTree builds from
 * the data, and treeEditor, which holds its own selected path. Switching tabs carries the
 * selection across as a list of Direction values from the root down. Edits from the editor fields,
 * drag and drop, or the menus are written into each TileNode, its parent's Children array and the
 * nodeImages list. SaveOptions copies the settings back and writes Amethyst.cfg; closing the form
 * reloads that file unless reloadOnClose has been cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

public sealed partial class OptionsForm : Form {
    /// <summary>
    /// Owner whose Controller supplies the root TileNode and whose Close is queued when quitting or
    /// when the config fails to reload.
    /// </summary>
    AppHost host;
    /// <summary>
    /// Kept as a field so OnAddClick and OnColorChanged can detach the same delegate while they
    /// rebuild the tree, then attach it again.
    /// </summary>
    TreeViewEventHandler afterSelectHandler;
    /// <summary>
    /// Set by any CheckedChanged on startupCheck, including the one OptionsForm_Load causes, so
    /// SaveOptions only touches the startup shortcut file after such a change.
    /// </summary>
    bool startupChanged = false;
    /// <summary>
    /// Last key captured by the shortcut box or loaded from settings; ShowShortcutKey keeps it in
    /// step with the box text.
    /// </summary>
    Keys shortcutKey = Keys.None;
    /// <summary>
    /// Last method index the user picked, recorded by OnMethodChanged.
    /// </summary>
    int methodIndex;
    /// <summary>
    /// True while OptionsForm_Load sets methodCombo, so OnMethodChanged ignores that change.
    /// </summary>
    bool loadingMethod = false;
    /// <summary>
    /// True while code sets colorCombo to show a tile's color, so OnColorChanged does not write
    /// that value back into the tile.
    /// </summary>
    bool updatingColor = false;
    /// <summary>
    /// When true, OptionsForm_FormClosed reloads Amethyst.cfg; OnQuitClick clears it so the quit
    /// path skips the reload.
    /// </summary>
    bool reloadOnClose = true;

    /// <summary>
    /// Creates the options window.
    /// </summary>
    /// <param name="owner">The application host.</param>
    public OptionsForm(AppHost owner) {
        // Must run first: it creates every control used below, and its own SetOptionsForm(null)
        // call is replaced by the next one.
        InitializeComponent();

        host = owner;
        treeEditor.SetOptionsForm(this);

        // Sorts key rows by their integer Tag, which keeps the fixed rows from ResetKeyList first
        // (tag 0) and last (tag 1000).
        keyList.ListViewItemSorter = new ItemTagComparer();

        // treeEditor calls OnTileSelected whenever a tile is picked in the map view, so the editor
        // fields follow that view too.
        treeEditor.SetNodeSelectedHandler(new ItemActionHandler(OnTileSelected));

        afterSelectHandler = new TreeViewEventHandler(OnTreeAfterSelect);
        nodeTree.AfterSelect += afterSelectHandler;
    }

    /// <summary>
    /// Fills the editor fields from a tile chosen in the map view, in the same way ShowNodeDetails
    /// does for the hierarchy view. A tile with no Parent is the root and disables every field; a
    /// tile with no Icon counts as empty, and the add button then reads "Edit". For a filled tile,
    /// its Keys.Return mapping goes into the fixed first row and every other key becomes a new row,
    /// after which the list is sorted by tag.
    /// </summary>
    void OnTileSelected(LaunchTile tile) {
        // BeginUpdate is paired with an EndUpdate on each of the three exit paths below.
        keyList.BeginUpdate();
        ResetKeyList();

        // Guarded so that showing the tile's color does not trigger OnColorChanged to store it
        // again.
        updatingColor = true;
        colorCombo.SelectedIndex = tile.Node.GetColorSlot();
        updatingColor = false;

        if (tile.Parent == null) {
            titleBox.Text = string.Empty;
            titleBox.Enabled = false;
            pathBox.Text = string.Empty;
            pathBox.Enabled = false;
            browseButton.Enabled = false;

            addButton.Text = "Add";
            addButton.Enabled = false;

            clearButton.Enabled = false;

            keyList.Enabled = false;
            colorCombo.Enabled = false;
            keyList.EndUpdate();

            return;
        }

        browseButton.Enabled = true;
        titleBox.Enabled = true;
        pathBox.Enabled = true;
        addButton.Enabled = true;
        colorCombo.Enabled = true;

        if (tile.Icon == null) {
            titleBox.Text = string.Empty;
            pathBox.Text = string.Empty;

            addButton.Text = "Edit";
            clearButton.Enabled = false;

            keyList.EndUpdate();
            return;
        }

        titleBox.Text = tile.Node.DisplayName;
        pathBox.Text = tile.Node.IconPath;

        addButton.Text = "Add";
        clearButton.Enabled = true;

        // Keys.Return is the key for the fixed "<NONE>" row; OnAddClick and AddNode store row 0
        // back under the same key.
        foreach (Keys key in tile.Node.KeyMap.Keys) {
            if (key == Keys.Return) {
                ListViewItem item = keyList.Items[0];
                item.SubItems[1].Text = tile.Node.KeyMap[key];
                item.Tag = (int)key;
            }
            else {
                ListViewItem item = new ListViewItem(key.ToString());
                item.SubItems.Add(tile.Node.KeyMap[key]);
                item.Tag = (int)key;

                keyList.Items.Add(item);
            }
        }

        keyList.Sort();
        keyList.EndUpdate();

        keyList.Enabled = true;
    }

    /// <summary>
    /// Closes only when every validation in SaveOptions passes; on failure the message has already
    /// been shown and the form stays open.
    /// </summary>
    void OnSaveAndCloseClick(object sender, EventArgs e) {
        if (SaveOptions()) {
            Close();
        }
    }

    /// <summary>
    /// Validates the keyboard shortcut, copies every option into AppHost.Manager, updates the
    /// startup shortcut file if needed and writes Amethyst.cfg. It returns false, with nothing
    /// copied or saved, when the shortcut method is selected but incomplete.
    /// </summary>
    bool SaveOptions() {
        // Index 5 is the "Keyboard Shortcut" entry, the last of the six methodCombo items.
        if (methodCombo.SelectedIndex == 5) {
            // The box is blank when no key or only a modifier key has been pressed, since
            // ShowShortcutKey clears it for those keys.
            if (shortcutBox.Text == string.Empty) {
                MessageBox.Show("You must set the key to use for the shortcut.", "Amethyst", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            try {
                // The chosen key must be a Keys name, or the save stops here. The box text is not
                // one for digit keys, which show a spelled-out label.
                Enum.Parse(typeof(Keys), shortcutKey.ToString());
            }
            catch {
                MessageBox.Show("The keyboard shortcut is not valid.", "Amethyst", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // A shortcut needs at least one of Shift, Ctrl or Alt; a bare key is refused.
            if (!shiftCheck.Checked && !ctrlCheck.Checked && !altCheck.Checked) {
                MessageBox.Show("You must select at least one modifier key for the shortcut.", "Amethyst", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        AppHost.Manager.runAtStartup = startupCheck.Checked;
        AppHost.Manager.fillTitleFromPath = fillTitleFromPathCheck.Checked;
        AppHost.Manager.animate = animateCheck.Checked;
        AppHost.Manager.launchOnRelease = launchOnReleaseCheck.Checked;
        AppHost.Manager.closeOnRelease = closeOnReleaseCheck.Checked;
        AppHost.Manager.shadow = shadowCheck.Checked;

        // The mode is stored for every method, but the modifiers and key are passed on only for
        // the shortcut method, so other methods leave the stored shortcut as it was.
        AppHost.Manager.keys.SetMode(methodCombo.SelectedIndex);
        if (methodCombo.SelectedIndex == 5) {
            AppHost.Manager.keys.Configure(ctrlCheck.Checked, shiftCheck.Checked, altCheck.Checked, shortcutKey);
        }

        // Without a startup change the link file is neither created nor deleted, even when the box
        // is checked.
        if (startupChanged) {
            string shortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\Amethyst.sc2mod.lnk";

            if (startupCheck.Checked) {
                // The link in the user's Startup folder points at the running executable.
                ShortcutWriter.CreateShortcut(Assembly.GetEntryAssembly().Location, shortcutPath, "Mod Creator", string.Empty);
            }
            else {
                File.Delete(shortcutPath);
            }
        }

        // defaultView is 0 for the hierarchy radio and 1 for the map radio.
        // OptionsForm_Load reads it back the same way.
        if (hierarchyDefaultRadio.Checked) {
            AppHost.Manager.defaultView = 0;
        }
        else if (mapDefaultRadio.Checked) {
            AppHost.Manager.defaultView = 1;
        }

        // Written only after all validation passed, so a rejected shortcut never reaches the file.
        AppHost.Manager.Save("Amethyst.cfg");
        return true;
    }

    /// <summary>
    /// reloadOnClose stays true, so OptionsForm_FormClosed reloads Amethyst.cfg from disk and drops
    /// any unsaved changes.
    /// </summary>
    void OnCloseClick(object sender, EventArgs e) {
        reloadOnClose = true;
        Close();
    }

    /// <summary>
    /// Copies the settings from AppHost.Manager into the controls, then loads the map view and
    /// builds the hierarchy tree. Setting closeOnReleaseCheck here fires OnRestoreConfigChanged if
    /// the value differs from the designer default, which also sets whether launchOnReleaseCheck is
    /// enabled.
    /// </summary>
    void OptionsForm_Load(object sender, EventArgs e) {
        // If runAtStartup is true this changes the box from its unchecked default, so
        // startupChanged becomes true and the next save recreates the startup link.
        startupCheck.Checked = AppHost.Manager.runAtStartup;
        fillTitleFromPathCheck.Checked = AppHost.Manager.fillTitleFromPath;
        animateCheck.Checked = AppHost.Manager.animate;
        launchOnReleaseCheck.Checked = AppHost.Manager.launchOnRelease;

        shiftCheck.Checked = AppHost.Manager.keys.requiresShift;
        ctrlCheck.Checked = AppHost.Manager.keys.requiresControl;
        altCheck.Checked = AppHost.Manager.keys.requiresAlt;
        closeOnReleaseCheck.Checked = AppHost.Manager.closeOnRelease;
        shadowCheck.Checked = AppHost.Manager.shadow;

        // The guard keeps OnMethodChanged from running here, so the layout is applied once,
        // explicitly, on the next line.
        loadingMethod = true;
        methodCombo.SelectedIndex = AppHost.Manager.keys.mode;
        loadingMethod = false;

        UpdateMethodLayout();
        // Also sets shortcutKey, so saving without pressing a new key keeps the stored key.
        ShowShortcutKey(AppHost.Manager.keys.key);

        // A defaultView other than 0 or 1 leaves both radios and the view tab as the designer set
        // them.
        switch (AppHost.Manager.defaultView) {
            case 0: {
                    hierarchyDefaultRadio.Checked = true;
                    viewTabs.SelectedIndex = 0;
                    break;
                }

            case 1: {
                    mapDefaultRadio.Checked = true;
                    viewTabs.SelectedIndex = 1;
                    break;
                }
        }

        // Loads the map view with every entry shown before the tree is built, so both views start
        // from the same data.
        treeEditor.LoadDocument(host.Controller, true);
        // Mono copies an image into an ImageList only once the list has a handle, and
        // AddChildNodes disposes each bitmap right after adding it.
        IntPtr imageListHandle = nodeImages.Handle;
        // Built after the image list handle exists; see the comment above.
        RebuildTree();

    }

    /// <summary>
    /// Updates the hierarchial tree
    /// </summary>
    public void RebuildTree() {
        // Filled nodes take image indices from 5 upward, after the base images and the root
        // bitmap, which sits at index 4.
        int imageIndex = 5;

        // Clearing and re-adding the root, then selecting it, raises AfterSelect, so the editor
        // fields show the disabled root state until something else is selected.
        nodeTree.Nodes.Clear();

        TreeNode root = new TreeNode("Root", 4, 4);
        nodeTree.Nodes.Add(root);
        nodeTree.SelectedNode = root;

        nodeImages.Images.Clear();

        // The base images come first so that a placeholder's image index can equal its slot
        // number.
        foreach (Image image in baseImages.Images) {
            nodeImages.Images.Add(image);
        }

        nodeImages.Images.Add(ImageResources.GetBitmap25());

        AddChildNodes(host.Controller.RootNode, root, ref imageIndex);
    }

    /// <summary>
    /// Adds one tree node per slot of parent.Children, depth first, with imageIndex passed by ref.
    /// Because each filled child adds exactly one bitmap and advances the counter by one, its image
    /// index is its position in nodeImages; for example, the first filled child takes 5 and its
    /// first filled grandchild takes 6. Empty slots become "&lt;EMPTY&gt;" placeholders whose image
    /// index is the slot. The slot named by OptionsStore.corners for the parent's Direction is left
    /// out when empty, so from that slot on a tree index is one less than its slot.
    /// </summary>
    void AddChildNodes(TileNode parent, TreeNode parentNode, ref int imageIndex) {
        // Counts slots in the data array, not tree nodes, so it still advances past a skipped
        // empty slot.
        int slot = 0;

        foreach (TileNode child in parent.Children) {
            if (child != null) {
                TreeNode node = new TreeNode(child.DisplayName, imageIndex, imageIndex);
                node.Tag = child;

                using (Icon icon = FileIconHelper.GetSmallFileIcon(child.IconPath)) {
                    using (Bitmap bitmap = DrawDirectionArrow(icon.ToBitmap(), child.Direction)) {
                        nodeImages.Images.Add(bitmap);
                    }
                }

                imageIndex++;
                parentNode.Nodes.Add(node);

                AddChildNodes(child, node, ref imageIndex);
            }
            else {
                // A parent Direction above 3 is not looked up in corners, and all of its empty
                // slots get placeholders.
                if ((int)parent.Direction > 3) {
                    parentNode.Nodes.Add(new TreeNode("<EMPTY>", slot, slot));
                }
                else if (slot != (int)OptionsStore.corners[(int)parent.Direction]) {
                    parentNode.Nodes.Add(new TreeNode("<EMPTY>", slot, slot));
                }
            }

            slot++;
        }
    }

    /// <summary>
    /// Keeps the two views on the same tile when the user switches tabs. Going to the map view, the
    /// hierarchy selection is turned into a path of Directions that treeEditor selects. Going back,
    /// the tree is rebuilt and the map view's selected path is found in it again.
    /// </summary>
    void ViewTabs_Selected(object sender, TabControlEventArgs e) {
        if (e.TabPageIndex == 1) {
            TreeNode node = nodeTree.SelectedNode;
            if (node == null) {
                return;
            }

            // A placeholder has no TileNode to describe, so its parent stands in; the root keeps
            // itself, and its path is empty.
            if (node.Tag == null && node.Parent != null) {
                node = node.Parent;
            }

            treeEditor.LoadDocument(host.Controller, true);

            List<int> path = new List<int>();
            if (node == null) {
                return;
            }

            // Collects Directions from the node up to, but not including, the root; reversing
            // gives root-first order. A node at Direction 2 under a top-level node at Direction 0
            // gives [0, 2].
            while (node.Parent != null) {
                path.Add((int)((TileNode)node.Tag).Direction);
                node = node.Parent;
            }

            path.Reverse();
            treeEditor.SelectPath(path);

            treeEditor.Focus();
        }
        else {
            // Rebuilt first because changes made in the map view are only in the data, not yet in
            // nodeTree.
            RebuildTree();
            SelectStoredPath();

            nodeTree.Focus();
        }
    }

    /// <summary>
    /// Prepares the current list map view.
    /// </summary>
    /// <param name="showAll">Whether or not to show all entries</param>
    public void ReloadPathView(bool showAll) {
        treeEditor.LoadDocument(host.Controller, showAll);
    }

    /// <summary>
    /// Follows the map view's selected path down from the root, expanding each level and matching
    /// only filled nodes by Direction. Placeholders never match, so a path ending at an empty slot
    /// is reported as missing. On a miss the message is shown and the selection stays where it was,
    /// which is the root right after RebuildTree.
    /// </summary>
    void SelectStoredPath() {
        List<int> path = treeEditor.GetSelectedPath();

        TreeNode node = nodeTree.Nodes[0];

        foreach (int direction in path) {
            bool found = false;

            node.Expand();

            for (int i = 0; i < node.Nodes.Count; i++) {
                if (node.Nodes[i].Tag != null && (int)((TileNode)node.Nodes[i].Tag).Direction == direction) {
                    node = node.Nodes[i];

                    found = true;
                    break;
                }
            }

            if (!found) {
                MessageBox.Show("The stored position isn't in this tree.", "Amethyst", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
        }

        nodeTree.SelectedNode = node;
        nodeTree.Focus();
    }

    /// <summary>
    /// Assigns an item to the node at the stored position.
    /// </summary>
    /// <param name="item">The item to assign.</param>
    public void AssignNodeData(TileNode item) {
        // Matches each child's slot (see SlotOf) against the direction.
        List<int> path = treeEditor.GetSelectedPath();

        // A step with no matching child leaves the walk at the current level; the next step is
        // matched there.
        TreeNode node = nodeTree.Nodes[0];

        foreach (int direction in path) {
            foreach (TreeNode child in node.Nodes) {
                if (SlotOf(child) == direction) {
                    node = child;
                    break;
                }
            }
        }

        // Only the tree node's Tag changes here; its text, image and the parent's Children entry
        // keep their values.
        node.Tag = item;
    }

    /// <summary>
    /// Selects the node holding an item below the stored position.
    /// </summary>
    /// <param name="item">The item to find.</param>
    public void SelectNodeFor(TileNode item) {
        // The walk is the same as in SelectStoredPath, including its message and early return on a
        // miss.
        List<int> path = treeEditor.GetSelectedPath();

        TreeNode node = nodeTree.Nodes[0];

        foreach (int direction in path) {
            bool found = false;

            node.Expand();

            for (int i = 0; i < node.Nodes.Count; i++) {
                if (node.Nodes[i].Tag != null && (int)((TileNode)node.Nodes[i].Tag).Direction == direction) {
                    node = node.Nodes[i];

                    found = true;
                    break;
                }
            }

            if (!found) {
                MessageBox.Show("The stored position isn't in this tree.", "Amethyst", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
        }

        bool selected = false;
        // Matched by reference; when no child holds the item, the node at the end of the path is
        // selected instead.
        foreach (TreeNode child in node.Nodes) {
            if (child.Tag == item) {
                nodeTree.SelectedNode = child;

                selected = true;
                break;
            }
        }

        if (!selected) {
            nodeTree.SelectedNode = node;
        }
    }

    /// <summary>
    /// Starts a drag of the pressed node after selecting and focusing it. DoDragDrop returns only
    /// after the drop ends. On a Move, the dragged node is removed from the tree; a successful
    /// GraphDragDrop has by then put a clone of it in the target's place.
    /// </summary>
    void GraphItemDrag(object sender, ItemDragEventArgs e) {
        TreeView tree = ((TreeView)sender);
        tree.SelectedNode = (TreeNode)e.Item;

        tree.Focus();

        DragDropEffects effect = tree.DoDragDrop(e.Item, DragDropEffects.All);

        if ((effect & DragDropEffects.Move) == DragDropEffects.Move) {
            tree.Nodes.Remove((TreeNode)e.Item);
        }
    }

    /// <summary>
    /// Scrolls the tree while the pointer nears an edge, then chooses the drop effect. A dragged
    /// tree node moves, or copies while Ctrl is down (bit 8 of KeyState), but only onto another
    /// node that is not inside the dragged one, and only when the dragged node is filled. Files
    /// from outside are copied onto any node under the pointer. A valid target is selected so the
    /// user sees where the drop goes.
    /// </summary>
    void GraphDragOver(object sender, DragEventArgs e) {
        TreeView tree = sender as TreeView;

        Point point = tree.PointToClient(new Point(e.X, e.Y));
        // Distance from the bottom edge: with a height of 268 and a pointer at y = 200 it is 68,
        // under half the height, so the next node is scrolled into view.
        int distance = tree.Height - point.Y;

        if (distance < tree.Height / 2 && distance > 0) {
            TreeNode below = tree.GetNodeAt(point.X, point.Y);
            if (below != null && below.NextVisibleNode != null) {
                below.NextVisibleNode.EnsureVisible();
            }
        }

        if (distance > tree.Height / 2 && distance < tree.Height) {
            TreeNode above = tree.GetNodeAt(point.X, point.Y);
            if (above != null && above.PrevVisibleNode != null) {
                above.PrevVisibleNode.EnsureVisible();
            }
        }

        bool isFileDrop = false;

        if (e.Data.GetDataPresent(typeof(TreeNode))) {
            if ((e.KeyState & 8) == 8 && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy) {
                e.Effect = DragDropEffects.Copy;
            }
            else if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move) {
                e.Effect = DragDropEffects.Move;
            }
            else {
                e.Effect = DragDropEffects.None;
            }
        }
        else {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                isFileDrop = true;

                e.Effect = DragDropEffects.Copy;

                TreeNode hovered = tree.GetNodeAt(tree.PointToClient(new Point(e.X, e.Y)));
                if (hovered != null) {
                    if (!hovered.IsSelected) {
                        tree.SelectedNode = hovered;
                    }
                }
                else {
                    e.Effect = DragDropEffects.None;
                }
            }
            else {
                e.Effect = DragDropEffects.None;
            }
        }

        if (e.Effect != DragDropEffects.None && !isFileDrop) {
            TreeNode target = tree.GetNodeAt(tree.PointToClient(new Point(e.X, e.Y)));
            TreeNode dragged = (TreeNode)e.Data.GetData(typeof(TreeNode));

            // Dropping a node onto its own descendant would place it inside itself, and an empty
            // placeholder has no tile to move, so both are refused.
            if (target != null && target != dragged && !IsAncestor(dragged, target) && dragged.Tag != null) {
                if (!target.IsSelected) {
                    tree.SelectedNode = target;
                }
            }
            else {
                e.Effect = DragDropEffects.None;
            }
        }
    }

    /// <summary>
    /// Repairs the children of a filled node whose Direction has just changed. The slot named by
    /// corners for its new Direction must be free, so a child there moves to the one slot no other
    /// child holds, and the move is then repeated for that child. The ModifierFlags values serve
    /// only as a four-bit set, with one bit standing for each corner.
    /// </summary>
    void FixChildDirections(TreeNode node) {
        if (node.Tag == null) {
            return;
        }

        ModifierFlags freeSlots = ModifierFlags.Shift | ModifierFlags.Control | ModifierFlags.Alt | ModifierFlags.Win;
        int direction = (int)((TileNode)node.Tag).Direction;
        int opposite = (int)OptionsStore.corners[direction];

        // Clears the bit of each child's slot; for example, children at Top, Left and Bottom leave
        // only Win, which stands for Right.
        foreach (TreeNode child in node.Nodes) {
            switch ((Corner)SlotOf(child)) {
                case Corner.Top: {
                        freeSlots &= ~ModifierFlags.Shift;
                        break;
                    }

                case Corner.Left: {
                        freeSlots &= ~ModifierFlags.Control;
                        break;
                    }

                case Corner.Bottom: {
                        freeSlots &= ~ModifierFlags.Alt;
                        break;
                    }

                case Corner.Right: {
                        freeSlots &= ~ModifierFlags.Win;
                        break;
                    }
            }
        }

        // Exactly one bit must remain; any other result shows the message and leaves the free slot
        // at 0.
        int freeSlot = 0;
        switch (freeSlots) {
            case ModifierFlags.Shift: {
                    freeSlot = (int)Corner.Top;
                    break;
                }

            case ModifierFlags.Control: {
                    freeSlot = (int)Corner.Left;
                    break;
                }

            case ModifierFlags.Alt: {
                    freeSlot = (int)Corner.Bottom;
                    break;
                }

            case ModifierFlags.Win: {
                    freeSlot = (int)Corner.Right;
                    break;
                }

            default: {
                    MessageBox.Show("Invalid parent type.", "Root", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;
                }
        }

        foreach (TreeNode child in node.Nodes) {
            if (SlotOf(child) == opposite) {
                // A filled child is moved in the parent's Children array, given the new Direction
                // and has its arrow image redrawn in place; a placeholder just takes the free
                // slot's image.
                if (child.Tag != null) {
                    ((TileNode)node.Tag).Children[opposite] = null;
                    ((TileNode)node.Tag).Children[freeSlot] = (TileNode)child.Tag;
                    ((TileNode)child.Tag).Direction = (Corner)freeSlot;

                    using (Icon icon = FileIconHelper.GetSmallFileIcon(((TileNode)child.Tag).IconPath)) {
                        using (Bitmap bitmap = DrawDirectionArrow(icon.ToBitmap(), ((TileNode)child.Tag).Direction)) {
                            nodeImages.Images[child.ImageIndex] = bitmap;
                        }
                    }
                }
                else {
                    child.ImageIndex = freeSlot;
                    child.SelectedImageIndex = freeSlot;
                }

                // Its own Direction changed, so its children may now sit in its reserved slot too.
                FixChildDirections(child);
            }
        }
    }

    /// <summary>
    /// Handles both kinds of drop. A tree node dropped onto another non-root node swaps the two:
    /// clones take each other's places in the tree, the data's Directions and Children entries are
    /// updated, arrow images are redrawn, and both subtrees have their child slots repaired. Files
    /// dropped from outside fill the node under the pointer with a new TileNode built from the
    /// first path, after asking before overwriting a filled node.
    /// </summary>
    void GraphDragDrop(object sender, DragEventArgs e) {
        if (e.Data.GetDataPresent(typeof(TreeNode))) {
            TreeView tree = (TreeView)sender;
            TreeNode dragged = (TreeNode)e.Data.GetData(typeof(TreeNode));

            TreeNode target = tree.GetNodeAt(tree.PointToClient(new Point(e.X, e.Y)));
            if (target != null && target.Parent != null && target != dragged && !IsAncestor(dragged, target)) {
                // Clones carry their subtrees, Tags and image indices, so replacing a node in
                // place is an insert of the clone followed by removal of the original, which sits
                // one index further on.
                TreeNode moved = (TreeNode)dragged.Clone();

                tree.BeginUpdate();

                int slot = target.Index;

                TreeNode parent = target.Parent;
                parent.Nodes.Insert(slot, moved);
                parent.Nodes.RemoveAt(slot + 1);

                // Turns the tree index back into a data slot: with the parent's reserved corner at
                // 2, tree indices 0, 1 and 2 mean slots 0, 1 and 3.
                if (parent.Tag != null && slot >= (int)OptionsStore.corners[(int)((TileNode)parent.Tag).Direction]) {
                    slot++;
                }

                ((TileNode)moved.Tag).Direction = (Corner)slot;
                if (parent.Tag != null) {
                    ((TileNode)parent.Tag).Children[slot] = (TileNode)moved.Tag;
                }
                else {
                    // A top-level node has a root tree node without Tag, so the data goes into the
                    // controller's root instead.
                    host.Controller.RootNode.Children[slot] = (TileNode)moved.Tag;
                }

                using (Icon icon = FileIconHelper.GetSmallFileIcon(((TileNode)moved.Tag).IconPath)) {
                    using (Bitmap bitmap = DrawDirectionArrow(icon.ToBitmap(), ((TileNode)moved.Tag).Direction)) {
                        // Replaces the bitmap at the clone's existing index rather than adding
                        // one, so image positions stay the same.
                        nodeImages.Images[moved.ImageIndex] = bitmap;
                    }
                }

                // dragged.Index is unchanged by the swap above, because that insert and removal
                // leave the same number of nodes before it.
                slot = dragged.Index;
                parent = dragged.Parent;

                {
                    TreeNode swapped = (TreeNode)target.Clone();

                    parent.Nodes.Insert(slot, swapped);
                    parent.Nodes.RemoveAt(slot + 1);

                    if (parent.Tag != null && slot >= (int)OptionsStore.corners[(int)((TileNode)parent.Tag).Direction]) {
                        slot++;
                    }

                    // A filled node redraws its own image; a placeholder takes its slot's image.
                    if (swapped.Tag != null) {
                        ((TileNode)swapped.Tag).Direction = (Corner)slot;

                        using (Icon icon = FileIconHelper.GetSmallFileIcon(((TileNode)swapped.Tag).IconPath)) {
                            using (Bitmap bitmap = DrawDirectionArrow(icon.ToBitmap(), ((TileNode)swapped.Tag).Direction)) {
                                nodeImages.Images[swapped.ImageIndex] = bitmap;
                            }
                        }
                    }
                    else {
                        swapped.ImageIndex = slot;
                        swapped.SelectedImageIndex = slot;
                    }

                    if (parent.Tag != null) {
                        ((TileNode)parent.Tag).Children[slot] = (TileNode)swapped.Tag;
                    }
                    else {
                        host.Controller.RootNode.Children[slot] = (TileNode)swapped.Tag;
                    }

                    target.Expand();
                    tree.SelectedNode = moved;

                    // Both nodes may now have changed Direction, so each subtree's reserved slot
                    // is checked.
                    FixChildDirections(moved);
                    FixChildDirections(swapped);

                    tree.EndUpdate();

                    // Called directly so the editor fields show the moved tile.
                    ShowNodeDetails(moved);

                    return;
                }
            }

            // Reached when the target is the root, the node itself or one of its descendants; no
            // node changes.
            e.Effect = DragDropEffects.None;
        }
        else {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                TreeView tree = (TreeView)sender;
                TreeNode node = tree.GetNodeAt(tree.PointToClient(new Point(e.X, e.Y)));

                // Asked before the root check; the root has no Tag, so it is never asked about and
                // is refused below.
                if (node.Tag != null) {
                    DialogResult result = MessageBox.Show("Are you sure you want to overwrite this node?", "Notice", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.No) {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                }

                if (node.Parent == null) {
                    MessageBox.Show("Root node cannot be replaced.", "Notice", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                int slot = node.Index;
                if (node.Parent.Tag != null && slot >= (int)OptionsStore.corners[(int)((TileNode)node.Parent.Tag).Direction]) {
                    slot++;
                }

                TileNode parentData = node.Parent.Tag != null ? (TileNode)node.Parent.Tag : host.Controller.RootNode;
                node.Tag = new TileNode(new ImageForm(), parentData, (Corner)slot, 0);
                // Only the first dropped path is used; the loop ends with a break after one pass.
                foreach (string path in (string[])e.Data.GetData(DataFormats.FileDrop)) {
                    TileNode data = (TileNode)node.Tag;

                    if (File.Exists(path)) {
                        // Files are named without their extension; directories and other paths
                        // keep the whole path as the name.
                        data.DisplayName = Path.GetFileNameWithoutExtension(path);
                    }
                    else {
                        data.DisplayName = path;
                    }

                    data.IconPath = path;

                    using (Icon icon = FileIconHelper.GetFileIcon(path)) {
                        data.Form.Surface.SetImage(icon.ToBitmap());
                    }

                    data.Form.Surface.Redraw();

                    using (Icon smallIcon = FileIconHelper.GetSmallFileIcon(path)) {
                        using (Bitmap bitmap = DrawDirectionArrow(smallIcon.ToBitmap(), (Corner)slot)) {
                            // The new bitmap is appended and becomes the node's image; a bitmap
                            // the node used before stays in the list.
                            nodeImages.Images.Add(bitmap);
                        }
                    }

                    node.ImageIndex = nodeImages.Images.Count - 1;
                    node.SelectedImageIndex = node.ImageIndex;
                    parentData.Children[slot] = data;

                    node.Text = data.DisplayName;

                    // A newly filled node gets fresh placeholders, replacing any old children, with
                    // the same skip rule as AddChildNodes, so it can take children straight away.
                    node.Nodes.Clear();
                    for (int i = 0; i < 4; i++) {
                        if ((int)((TileNode)node.Tag).Direction > 3) {
                            node.Nodes.Add(new TreeNode("<EMPTY>", i, i));
                        }
                        else if (i != (int)OptionsStore.corners[(int)((TileNode)node.Tag).Direction]) {
                            node.Nodes.Add(new TreeNode("<EMPTY>", i, i));
                        }
                    }

                    break;
                }

                ShowNodeDetails(node);

                return;
            }

            e.Effect = DragDropEffects.None;
        }
    }

    /// <summary>
    /// A filled node's slot is its TileNode's Direction; a placeholder's image index is its slot.
    /// </summary>
    static int SlotOf(TreeNode node) {
        return node.Tag != null ? (int)((TileNode)node.Tag).Direction : node.ImageIndex;
    }

    /// <summary>
    /// Determines whether a node is anywhere above another.
    /// </summary>
    /// <param name="ancestor">The node to find.</param>
    /// <param name="node">The node to start searching from.</param>
    /// <returns>True if the node is above the other node</returns>
    static bool IsAncestor(TreeNode ancestor, TreeNode node) {
        // Climbs the parent chain from node; reaching the root without meeting ancestor gives
        // false. For root → A → B, IsAncestor(A, B) is true and IsAncestor(B, A) is false.
        if (node.Parent == ancestor) {
            return true;
        }

        return node.Parent != null && IsAncestor(ancestor, node.Parent);
    }

    void OnTreeAfterSelect(object sender, TreeViewEventArgs e) {
        ShowNodeDetails(e.Node);
    }

    /// <summary>
    /// Fills the editor fields for a hierarchy node. The root disables every field. A placeholder
    /// enables the fields for a new entry with the color reset to none and the add button reading
    /// "Edit". A filled node shows its name, path, color and key rows. Every path calls
    /// ResetKeyList, so rows from the previous node never remain.
    /// </summary>
    void ShowNodeDetails(TreeNode node) {
        keyList.BeginUpdate();
        ResetKeyList();

        if (node == nodeTree.Nodes[0]) {
            titleBox.Text = string.Empty;
            titleBox.Enabled = false;
            pathBox.Text = string.Empty;
            pathBox.Enabled = false;

            addButton.Text = "Add";
            addButton.Enabled = false;

            clearButton.Enabled = false;

            keyList.Enabled = false;
            keyList.EndUpdate();

            browseButton.Enabled = false;
            colorCombo.Enabled = false;

            return;
        }

        browseButton.Enabled = true;
        titleBox.Enabled = true;
        pathBox.Enabled = true;
        addButton.Enabled = true;
        colorCombo.Enabled = true;

        TileNode data = (TileNode)node.Tag;

        if (data == null) {
            titleBox.Text = string.Empty;
            pathBox.Text = string.Empty;

            addButton.Text = "Edit";
            clearButton.Enabled = false;

            // Resetting to "No Color" is guarded so OnColorChanged does not run for a node that
            // has no data.
            updatingColor = true;
            colorCombo.SelectedIndex = 0;
            updatingColor = false;

            keyList.Enabled = true;
            keyList.EndUpdate();

            return;
        }

        titleBox.Text = data.DisplayName;
        pathBox.Text = data.IconPath;

        updatingColor = true;
        colorCombo.SelectedIndex = data.GetColorSlot();
        updatingColor = false;

        addButton.Text = "Add";
        clearButton.Enabled = true;

        foreach (Keys key in data.KeyMap.Keys) {
            if (key == Keys.Return) {
                ListViewItem item = keyList.Items[0];
                item.SubItems[1].Text = data.KeyMap[key];
                item.Tag = (int)key;
            }
            else {
                ListViewItem item = new ListViewItem(key.ToString());

                item.SubItems.Add(data.KeyMap[key]);
                item.Tag = (int)key;

                keyList.Items.Add(item);
            }
        }

        keyList.Sort();
        keyList.EndUpdate();

        keyList.Enabled = true;
    }

    /// <summary>
    /// Draws a direction arrow onto the given bitmap and returns that same bitmap, so disposing the
    /// result disposes the icon bitmap. The arrow is a clone of the resource bitmap, because
    /// RotateFlip changes the image it is called on. Top, Left and Bottom rotate or flip it; any
    /// other direction draws it as stored. It covers the 10 by 10 area starting at (6, 6), the
    /// lower right of a 16 pixel icon.
    /// </summary>
    Bitmap DrawDirectionArrow(Bitmap icon, Corner direction) {
        using (Graphics graphics = Graphics.FromImage(icon)) {
            Bitmap arrow = (Bitmap)ImageResources.GetBitmap4().Clone();

            switch (direction) {
                case Corner.Top: {
                        arrow.RotateFlip(RotateFlipType.Rotate270FlipNone);

                        break;
                    }

                case Corner.Left: {
                        arrow.RotateFlip(RotateFlipType.RotateNoneFlipX);

                        break;
                    }

                case Corner.Bottom: {
                        arrow.RotateFlip(RotateFlipType.Rotate90FlipNone);

                        break;
                    }
            }

            graphics.DrawImage(arrow, 6, 6, 10, 10);
            arrow.Dispose();
        }

        return icon;
    }

    /// <summary>
    /// Right-clicking selects the node under the pointer, or nothing, before the context menu
    /// opens, so the menu acts on that node.
    /// </summary>
    void GraphMouseDown(object sender, MouseEventArgs e) {
        if (e.Button == MouseButtons.Right) {
            nodeTree.SelectedNode = nodeTree.GetNodeAt(e.X, e.Y);
        }
    }

    /// <summary>
    /// Enables the node menu items by kind: none for the root or no selection, the two add items
    /// for a placeholder, and delete and open location for a filled node.
    /// </summary>
    void NodeMenu_Opening(object sender, CancelEventArgs e) {
        if (nodeTree.SelectedNode == nodeTree.Nodes[0]) {
            clearTargetItem.Enabled = false;
            addDirectoryItem.Enabled = false;
            addFileItem.Enabled = false;
            openLocationItem.Enabled = false;
        }
        else if (nodeTree.SelectedNode == null) {
            clearTargetItem.Enabled = false;
            addDirectoryItem.Enabled = false;
            addFileItem.Enabled = false;
            openLocationItem.Enabled = false;
        }
        else if (nodeTree.SelectedNode.Tag == null) {
            clearTargetItem.Enabled = false;
            addDirectoryItem.Enabled = true;
            addFileItem.Enabled = true;
            openLocationItem.Enabled = false;
        }
        else {
            clearTargetItem.Enabled = true;
            addDirectoryItem.Enabled = false;
            addFileItem.Enabled = false;
            openLocationItem.Enabled = true;
        }
    }

    void OnClearTargetClick(object sender, EventArgs e) {
        RemoveSelectedNode();
    }

    /// <summary>
    /// Removes the current node's item.
    /// </summary>
    /// <returns>Success</returns>
    public bool RemoveSelectedNode() {
        // The caller must have a filled, non-root node selected; the menu and OnClearClick call
        // this only in that case.
        if (nodeTree.SelectedNode == null) {
            return false;
        }

        DialogResult result = MessageBox.Show("Are you sure you want to clear this node?", "Notice", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (result == DialogResult.No) {
            return false;
        }

        TreeNode node = nodeTree.SelectedNode;
        // The selection moves to the parent while the node is emptied, so selection does not rest
        // on a node that is changing; it comes back once the node is a placeholder.
        nodeTree.SelectedNode = node.Parent;

        TileNode data = (TileNode)node.Tag;
        TileNode parentData = (TileNode)node.Parent.Tag;

        if (parentData == null) {
            parentData = host.Controller.RootNode;
        }

        // The data slot comes from the tile's own Direction, not from the tree index, so no corner
        // adjustment is needed.
        parentData.Children[(int)data.Direction] = null;

        node.Nodes.Clear();
        node.Tag = null;
        // A placeholder's image index is its slot, as AddChildNodes sets it; the node's old bitmap
        // stays in nodeImages.
        node.ImageIndex = (int)data.Direction;
        node.SelectedImageIndex = node.ImageIndex;

        node.Text = "<EMPTY>";
        nodeTree.SelectedNode = node;

        ShowNodeDetails(node);
        return true;
    }

    /// <summary>
    /// Stores the editor fields into the selected node. A placeholder gets a new tile through
    /// AddNode when the path exists on disk; a filled node is updated in place, including its key
    /// map and color.
    /// </summary>
    void OnAddClick(object sender, EventArgs e) {
        // In map view the tree may be stale, so it is rebuilt at the map's selection. AfterSelect
        // is detached first, because ShowNodeDetails would overwrite the title, path and key rows
        // the user has just typed.
        if (viewTabs.SelectedIndex == 1) {
            nodeTree.AfterSelect -= afterSelectHandler;

            RebuildTree();
            SelectStoredPath();

            nodeTree.AfterSelect += afterSelectHandler;
        }

        TreeNode node = nodeTree.SelectedNode;
        if (node == null) {
            return;
        }

        string path = pathBox.Text.Trim();
        string title = titleBox.Text.Trim();

        // A blank title is taken from the path: the file name without extension for a file,
        // otherwise the whole path.
        if (title == string.Empty) {
            if (File.Exists(path)) {
                title = Path.GetFileNameWithoutExtension(path);
            }
            else {
                title = path;
            }
        }

        if (path == string.Empty) {
            MessageBox.Show("You must select a file/directory to continue.", "Data Manager", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }

        if (node.Tag == null) {
            if (File.Exists(path) || Directory.Exists(path)) {
                AddNode(path, title);
            }
            else {
                MessageBox.Show("The specified file was not found.", "Data Manager", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            return;
        }

        // Tree index to data slot, shifted past the parent's reserved corner as in GraphDragDrop.
        int slot = node.Index;
        if (node.Parent.Tag != null && slot >= (int)OptionsStore.corners[(int)((TileNode)node.Parent.Tag).Direction]) {
            slot++;
        }

        TileNode data = (TileNode)node.Tag;

        if (title == string.Empty) {
            if (File.Exists(path)) {
                data.DisplayName = Path.GetFileNameWithoutExtension(path);
            }
            else {
                data.DisplayName = path;
            }
        }
        else {
            data.DisplayName = title;
        }

        data.IconPath = path;

        using (Icon icon = FileIconHelper.GetFileIcon(path)) {
            data.Form.Surface.SetImage(icon.ToBitmap());
        }

        data.Form.Surface.Redraw();

        using (Icon smallIcon = FileIconHelper.GetSmallFileIcon(path)) {
            using (Bitmap bitmap = DrawDirectionArrow(smallIcon.ToBitmap(), (Corner)slot)) {
                // Appended as a new image rather than replacing the old one, and the node then
                // points at the last index.
                nodeImages.Images.Add(bitmap);
            }
        }

        node.ImageIndex = nodeImages.Images.Count - 1;
        node.SelectedImageIndex = node.ImageIndex;

        if (node.Parent.Tag != null) {
            ((TileNode)node.Parent.Tag).Children[slot] = data;
        }

        node.Text = data.DisplayName;

        // The fixed "Edit" row is skipped. Row 0, "<NONE>", stands for Keys.Return, the Keyword.
        // The rows replace the old map, so a deleted row is gone.
        data.KeyMap.Clear();
        foreach (ListViewItem item in keyList.Items) {
            if (item.Text != "Edit") {
                data.KeyMap[item.Index == 0 ? Keys.Return : AppHost.Manager.ParseKey(item.Text)] = item.SubItems[1].Text;
            }
        }

        data.SetColorSlot(colorCombo.SelectedIndex);

        // Only in map view is the map's selection the tile edited here.
        if (viewTabs.SelectedIndex == 1) {
            treeEditor.UpdateSelectedItem(title, path);
        }
    }

    /// <summary>
    /// Fills the selected placeholder from a chosen file, keeping whatever title is typed; a
    /// cancelled dialog changes nothing.
    /// </summary>
    void OnAddFileClick(object sender, EventArgs e) {
        string path = PickFile();

        if (path != null) {
            AddNode(path, titleBox.Text);
        }
    }

    /// <summary>
    /// Displays a file dialog.
    /// </summary>
    /// <returns>The selected file.</returns>
    public string PickFile() {
        DialogResult result = fileDialog.ShowDialog();

        if (result == DialogResult.Cancel) {
            return null;
        }

        return fileDialog.FileName;
    }

    /// <summary>
    /// Displays a directory dialog.
    /// </summary>
    /// <returns>The selected directory.</returns>
    public string PickFolder() {
        DialogResult result = folderDialog.ShowDialog();

        if (result == DialogResult.Cancel) {
            return null;
        }

        return folderDialog.SelectedPath;
    }
        /// <summary>
        /// Sets the currently selected node.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="title">The name of the file.</param>
    public void AddNode(string path, string title) {
        // Expects a selected placeholder that is not the root, since it reads node.Parent and
        // overwrites the Tag.
        TreeNode node = nodeTree.SelectedNode;

        int slot = node.Index;
        if (node.Parent.Tag != null && slot >= (int)OptionsStore.corners[(int)((TileNode)node.Parent.Tag).Direction]) {
            slot++;
        }

        // Top-level nodes belong to the controller's root TileNode, because the root tree node has
        // no Tag.
        TileNode parentData = node.Parent.Tag != null ? (TileNode)node.Parent.Tag : host.Controller.RootNode;
        node.Tag = new TileNode(new ImageForm(), parentData, (Corner)slot, 0);

        TileNode data = (TileNode)node.Tag;

        if (title == string.Empty) {
            if (File.Exists(path)) {
                data.DisplayName = Path.GetFileNameWithoutExtension(path);
            }
            else {
                data.DisplayName = path;
            }
        }
        else {
            data.DisplayName = title;
        }

        data.IconPath = path;

        using (Icon icon = FileIconHelper.GetFileIcon(path)) {
            data.Form.Surface.SetImage(icon.ToBitmap());
        }

        data.Form.Surface.Redraw();

        using (Icon smallIcon = FileIconHelper.GetSmallFileIcon(path)) {
            using (Bitmap bitmap = DrawDirectionArrow(smallIcon.ToBitmap(), (Corner)slot)) {
                nodeImages.Images.Add(bitmap);
            }
        }

        node.ImageIndex = nodeImages.Images.Count - 1;
        node.SelectedImageIndex = node.ImageIndex;

        parentData.Children[slot] = data;

        // The map is new, so rows are only added; the fixed "Edit" row is skipped and row 0 is
        // stored under Keys.Return.
        foreach (ListViewItem item in keyList.Items) {
            if (item.Text != "Edit") {
                data.KeyMap[item.Index == 0 ? Keys.Return : AppHost.Manager.ParseKey(item.Text)] = item.SubItems[1].Text;
            }
        }

        node.Text = data.DisplayName;
        data.SetColorSlot(colorCombo.SelectedIndex);

        // Redraws the fields from the stored data, which also rebuilds the key rows from the new
        // map.
        ShowNodeDetails(node);
    }

    /// <summary>
    /// Opens the key editor for the selected key row and gives it the keys already in use, taken
    /// from every row except the two fixed ones. With no selection or the last row selected, which
    /// after sorting is the "Edit" row with tag 1000, the dialog is prepared for a new key. Row 0
    /// passes only its mapping; any other row passes its key and mapping as well.
    /// </summary>
    void ShowKeyEditor() {
        List<string> usedKeys = new List<string>();

        foreach (ListViewItem item in keyList.Items) {
            if (item.Text != "<NONE>" && item.Text != "Edit") {
                usedKeys.Add(item.Text);
            }
        }

        if (keyList.SelectedItems.Count == 0) {
            using (KeyEditorDialog dialog = new KeyEditorDialog()) {
                dialog.Prepare(usedKeys.ToArray());
                dialog.Owner = this;

                dialog.ShowDialog();
            }

            return;
        }

        ListViewItem selected = keyList.SelectedItems[0];

        using (KeyEditorDialog dialog = new KeyEditorDialog()) {
            if (selected.Index == 0) {
                dialog.Prepare(selected.SubItems[1].Text);
            }
            else if (selected.Index == keyList.Items.Count - 1) {
                dialog.Prepare(usedKeys.ToArray());
            }
            else {
                dialog.Prepare(usedKeys.ToArray());
                dialog.Prepare(selected.Text, selected.SubItems[1].Text);
            }

            dialog.Owner = this;
            dialog.ShowDialog();
        }
    }

    /// <summary>
    /// Double-clicking a row opens the editor for the row that click selected.
    /// </summary>
    void AmbientKeyDoubleClick(object sender, MouseEventArgs e) {
        ShowKeyEditor();
    }

    /// <summary>
    /// Adds an ambient key to the current node.
    /// </summary>
    /// <param name="key">The key identifier.</param>
    /// <param name="sound">The sound file.</param>
    public void AddKeyItem(Keys key, string sound) {
        ListViewItem item = new ListViewItem(key.ToString());
        item.SubItems.Add(sound);
        // The tag is the character code of the key name's first letter, so Keys.A gets 65 and
        // Keys.F5 gets 70 from 'F'; these stay between the fixed tags 0 and 1000.
        item.Tag = (int)key.ToString()[0];

        keyList.Items.Add(item);

        // A fresh sorter is set before sorting, so the rows are ordered by tag even if the sorter
        // had been replaced.
        keyList.ListViewItemSorter = new ItemTagComparer();
        keyList.Sort();
    }

    /// <summary>
    /// Replaces the currently selected ambient key.
    /// </summary>
    /// <param name="key">The new key.</param>
    /// <param name="sound">The new sound file.</param>
    public void UpdateKeyItem(Keys key, string sound) {
        // Needs a selected row; with none, SelectedItems[0] throws.
        ListViewItem item = keyList.SelectedItems[0];

        item.Text = key.ToString();
        item.SubItems[1].Text = sound;
        item.Tag = (int)key.ToString()[0];

        keyList.Sort();
    }

    /// <summary>
    /// Replaces the currently selected sound file for the mapped ambient noise.
    /// </summary>
    /// <param name="sound">The new sound file.</param>
    public void SetFirstKeyValue(string sound) {
        // Row 0 is the "<NONE>" row, which OnAddClick and AddNode store under Keys.Return.
        keyList.Items[0].SubItems[1].Text = sound;
    }

    /// <summary>
    /// Leaves exactly the two fixed rows. Tag 0 sorts "&lt;NONE&gt;" first and tag 1000 sorts
    /// "Edit" last, and the add paths and key menu find them by these texts.
    /// </summary>
    void ResetKeyList() {
        keyList.Items.Clear();

        ListViewItem item = new ListViewItem("<NONE>");
        item.Tag = 0;
        item.SubItems.Add(string.Empty);
        keyList.Items.Add(item);

        item = new ListViewItem("Edit");
        item.Tag = 1000;
        item.SubItems.Add(string.Empty);
        keyList.Items.Add(item);
    }

    /// <summary>
    /// Shows the modifier and key controls only for the keyboard shortcut method, growing the group
    /// to 154 pixels for them and shrinking it to 54 without them.
    /// </summary>
    void UpdateMethodLayout() {
        bool isShortcut = methodCombo.SelectedIndex == 5;
        methodGroup.Height = isShortcut ? 154 : 54;

        modifiersLabel.Visible = isShortcut;
        shiftCheck.Visible = isShortcut;
        ctrlCheck.Visible = isShortcut;
        altCheck.Visible = isShortcut;
        shortcutLabel.Visible = isShortcut;
        shortcutBox.Visible = isShortcut;
    }

    void OptionsForm_FormClosed(object sender, FormClosedEventArgs e) {
        // A failed reload closes the host too; BeginInvoke queues that close, so it runs after
        // this close event has finished.
        if (reloadOnClose && !AppHost.Manager.Load("Amethyst.cfg")) {
            host.BeginInvoke(new MethodInvoker(host.Close));
        }
    }

    /// <summary>
    /// In map view the map deletes its own selection; in the tree only a filled, non-root node is
    /// cleared, after the confirmation in RemoveSelectedNode.
    /// </summary>
    void OnClearClick(object sender, EventArgs e) {
        if (viewTabs.SelectedIndex == 1) {
            treeEditor.DeleteSelected();
            return;
        }

        if (nodeTree.SelectedNode != nodeTree.Nodes[0]) {
            if (nodeTree.SelectedNode != null && nodeTree.SelectedNode.Tag != null) {
                RemoveSelectedNode();
            }
        }
    }

    void OnStartupCheckChanged(object sender, EventArgs e) {
        startupChanged = true;
    }

    /// <summary>
    /// Asks whether to save, then closes both this form and the host. Cancel, or a save that fails
    /// validation, stops here with nothing closed; No closes without saving.
    /// </summary>
    void OnQuitClick(object sender, EventArgs e) {
        DialogResult result = MessageBox.Show("Would you like to save your configuration before leaving?", "Amethyst", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

        switch (result) {
            case DialogResult.Cancel: {
                    return;
                }

            case DialogResult.Yes: {
                    if (!SaveOptions()) {
                        return;
                    }
                    break;
                }
        }

        // Cleared so OptionsForm_FormClosed does not reload the config or queue a second host
        // close.
        reloadOnClose = false;
        Close();
        host.BeginInvoke(new MethodInvoker(host.Close));
    }

    void OnAddDirectoryClick(object sender, EventArgs e) {
        string path = PickFolder();
        if (path != null) {
            AddNode(path, titleBox.Text);
        }
    }

    void OnSaveClick(object sender, EventArgs e) {
        if (SaveOptions()) {
            MessageBox.Show("Configuration has been saved.", "Amethyst", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }

    /// <summary>
    /// Shows the browse menu at the point released on the button, converted to screen coordinates.
    /// </summary>
    void OnBrowseMouseUp(object sender, MouseEventArgs e) {
        browseMenu.Show(browseButton.PointToScreen(e.Location));
    }

    /// <summary>
    /// Puts the chosen file into the path box; the title is filled only when the fill-from-path
    /// setting is on and the title is blank.
    /// </summary>
    void OnBrowseFileClick(object sender, EventArgs e) {
        string path = PickFile();
        if (path == null) {
            return;
        }

        pathBox.Text = path;

        if (AppHost.Manager.fillTitleFromPath && titleBox.Text == string.Empty) {
            if (File.Exists(path)) {
                titleBox.Text = Path.GetFileNameWithoutExtension(path);
            }
            else {
                titleBox.Text = path;
            }
        }
    }

    /// <summary>
    /// A chosen directory fails File.Exists, so when the title is filled it gets the whole
    /// directory path.
    /// </summary>
    void OnBrowseFolderClick(object sender, EventArgs e) {
        string path = PickFolder();
        if (path == null) {
            return;
        }

        pathBox.Text = path;

        if (AppHost.Manager.fillTitleFromPath && titleBox.Text == string.Empty) {
            if (File.Exists(path)) {
                titleBox.Text = Path.GetFileNameWithoutExtension(path);
            }
            else {
                titleBox.Text = path;
            }
        }
    }

    void OnAddKeyClick(object sender, EventArgs e) {
        ShowKeyEditor();
    }

    void OnDeleteKeyClick(object sender, EventArgs e) {
        if (keyList.SelectedItems.Count > 0) {
            keyList.Items.Remove(keyList.SelectedItems[0]);
        }
    }

    /// <summary>
    /// Delete and play are enabled only for real key rows, never for the fixed "&lt;NONE&gt;" and
    /// "Edit" rows.
    /// </summary>
    void OnKeyMenuOpening(object sender, CancelEventArgs e) {
        if (keyList.SelectedItems.Count > 0) {
            deleteKeyMenuItem.Enabled = playKeyMenuItem.Enabled = keyList.SelectedItems[0].Text != "Edit" && keyList.SelectedItems[0].Text != "<NONE>";
        }
        else {
            deleteKeyMenuItem.Enabled = false;
            playKeyMenuItem.Enabled = false;
        }
    }

    /// <summary>
    /// Opens the same key editor as double-clicking a row.
    /// </summary>
    void OnPlayKeyClick(object sender, EventArgs e) {
        ShowKeyEditor();
    }

    void OnOpenLocationClick(object sender, EventArgs e) {
        // Expects a filled node selected, as NodeMenu_Opening enables this item only then.
        TileNode data = (TileNode)nodeTree.SelectedNode.Tag;
        // Opens the folder containing the path; for C:\a\b.txt that is C:\a, and for a directory
        // it is its parent.
        Process.Start(Path.GetDirectoryName(data.IconPath));
    }

    void info_Click(object sender, EventArgs e) {
        try {
            // Looks for the help file next to the executable; any failure to start it shows the
            // message instead.
            Process.Start(Path.GetDirectoryName(Application.ExecutablePath) + "\\oxygenhelp.chm");
        }
        catch {
            MessageBox.Show("Failed to load document.", "Amethyst", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
    }

    /// <summary>
    /// Ignores the change made while loading; a change by the user updates the layout and records
    /// the index.
    /// </summary>
    void OnMethodChanged(object sender, EventArgs e) {
        if (loadingMethod) {
            return;
        }

        UpdateMethodLayout();
        methodIndex = methodCombo.SelectedIndex;
    }

    void ShortcutBox_KeyDown(object sender, KeyEventArgs e) {
        // Stops the typed character from entering the box, so its text only ever comes from
        // ShowShortcutKey.
        e.SuppressKeyPress = true;
    }

    void ShortcutBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
        // Marking every key as input lets keys such as Tab and the arrows reach the box instead of
        // moving focus.
        e.IsInputKey = true;
        shortcutKey = e.KeyCode;

        ShowShortcutKey(e.KeyCode);
    }

    /// <summary>
    /// Stores the key and shows a readable name for it. Modifier keys alone and Keys.None clear the
    /// box, which makes SaveOptions reject the shortcut until a real key is pressed. Digit keys are
    /// spelled out, and every other key shows its Keys name.
    /// </summary>
    void ShowShortcutKey(Keys key) {
        shortcutKey = key;

        switch (key) {
            case Keys.None:
            case Keys.ShiftKey:
            case Keys.ControlKey:
            case Keys.LShiftKey:
            case Keys.RShiftKey:
            case Keys.LControlKey:
            case Keys.RControlKey:
            case Keys.ProcessKey:
            case Keys.Shift:
            case Keys.Control:
            case Keys.Alt: {
                    shortcutBox.Text = string.Empty;
                    break;
                }

            case Keys.D0: {
                    shortcutBox.Text = "Zero (0)";
                    break;
                }

            case Keys.D1: {
                    shortcutBox.Text = "One (1)";
                    break;
                }

            case Keys.D2: {
                    shortcutBox.Text = "Two (2)";
                    break;
                }

            case Keys.D3: {
                    shortcutBox.Text = "Three (3)";
                    break;
                }

            case Keys.D4: {
                    shortcutBox.Text = "Four (4)";
                    break;
                }

            case Keys.D5: {
                    shortcutBox.Text = "Five (5)";
                    break;
                }

            case Keys.D6: {
                    shortcutBox.Text = "Six (6)";
                    break;
                }

            case Keys.D7: {
                    shortcutBox.Text = "Seven (7)";
                    break;
                }

            case Keys.D8: {
                    shortcutBox.Text = "Eight (8)";
                    break;
                }

            case Keys.D9: {
                    shortcutBox.Text = "Nine (9)";
                    break;
                }

            default: {
                    shortcutBox.Text = key.ToString();
                    break;
                }
        }
    }

    /// <summary>
    /// Notes restore can only be set while configuration restore is checked.
    /// </summary>
    void OnRestoreConfigChanged(object sender, EventArgs e) {
        launchOnReleaseCheck.Enabled = closeOnReleaseCheck.Checked;
    }

    /// <summary>
    /// Owner-draws the color combo items, using OptionsStore.penColors indexed in step with the
    /// eight item names. In the open list, each row is a horizontal gradient from white to its
    /// color with the name drawn at x = 18, and the selected row adds a 12 pixel swatch and a white
    /// border. The closed box is filled with the solid color and shows no text.
    /// </summary>
    void DrawColorItem(object sender, DrawItemEventArgs e) {
        // An index of -1 means no item is being drawn, so there is nothing to paint.
        if (e.Index == -1) {
            return;
        }

        Graphics gra = e.Graphics;
        Rectangle rect = e.Bounds;

        if (colorCombo.DroppedDown) {
            rect.Height += 1;

            using (System.Drawing.Drawing2D.LinearGradientBrush brsh = new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color.White, OptionsStore.penColors[e.Index], System.Drawing.Drawing2D.LinearGradientMode.Horizontal)) {
                gra.FillRectangle(brsh, rect);
            }

            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected) {
                using (System.Drawing.Drawing2D.LinearGradientBrush brsh = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 1, 12, 12), OptionsStore.penColors[e.Index], Color.White, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal)) {
                    gra.FillRectangle(brsh, 2, e.Bounds.Top + 1, 12, 12);
                }

                gra.DrawRectangle(Pens.White, e.Bounds);
            }

            gra.DrawString((string)colorCombo.Items[e.Index], Font, Brushes.Black, 18f, e.Bounds.Top + 1);
            return;
        }

        using (SolidBrush bsh = new SolidBrush(OptionsStore.penColors[e.Index])) {
            gra.FillRectangle(bsh, rect);
        }
    }

    /// <summary>
    /// Applies a newly picked color to the selected filled node and repaints the map. In map view
    /// the tree is rebuilt at the map's selection first, with AfterSelect detached so the editor
    /// fields are not reloaded. Placeholders and no selection are ignored.
    /// </summary>
    void OnColorChanged(object sender, EventArgs e) {
        if (updatingColor) {
            return;
        }

        if (viewTabs.SelectedIndex == 1) {
            nodeTree.AfterSelect -= afterSelectHandler;

            RebuildTree();
            SelectStoredPath();

            nodeTree.AfterSelect += afterSelectHandler;
        }

        TreeNode node = nodeTree.SelectedNode;
        if (node == null) {
            return;
        }

        TileNode data = (TileNode)node.Tag;
        if (data == null) {
            return;
        }

        data.SetColorSlot(colorCombo.SelectedIndex);
        treeEditor.Invalidate();
    }

    /// <summary>
    /// Toggles the pin image between 0 and 1; image 1 means the form stays on top.
    /// </summary>
    void ontop_Click(object sender, EventArgs e) {
        topMostButton.ImageIndex = topMostButton.ImageIndex != 0 ? 0 : 1;

        TopMost = topMostButton.ImageIndex == 1;
    }

    /// <summary>
    /// Opens the site in the system's default handler.
    /// </summary>
    void Lbl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
        Process.Start("http://www.tools.example");
    }

    /// <summary>
    /// Orders key rows by their integer tags. The tags are small, at most 1000, so subtracting them
    /// cannot overflow, and a row whose tag is not an int makes the cast throw.
    /// </summary>
    sealed class ItemTagComparer : System.Collections.IComparer {
        /// <summary>
        /// Compares two tags.
        /// </summary>
        /// <param name="first">The first object to compare.</param>
        /// <param name="second">The second object to compare.</param>
        /// <returns>Less than zero if tag1 is less than tag2, zero if tag1 is equal to tag2, and greater than zero if tag1 is greater than tag2.</returns>
        public int Compare(object first, object second) {
            ListViewItem firstItem = (ListViewItem)first;
            ListViewItem secondItem = (ListViewItem)second;
            return (int)firstItem.Tag - (int)secondItem.Tag;
        }
    }
}
