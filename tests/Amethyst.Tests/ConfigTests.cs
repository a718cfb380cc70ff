/*
 * Builds config files as XML text, runs the host or a fresh OptionsStore over them, and checks two
 * things: the message-box captions and the TileNode tree that loading produces. Each test writes
 * or expects "Amethyst.cfg" by its relative path. It then loads it through TestHost and, where the
 * settings dialog is involved, drives OptionsForm's private handlers with TestHost.Get and
 * TestHost.Call instead of real clicks. The save test reloads with a new TileController and
 * OptionsStore, so what it asserts must have come back from the file, not from the live tree.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The config file: start with none or a broken one, load errors, and what the settings dialog
/// saves coming back at the next load.
/// </summary>
public class ConfigTests
{
    /// <summary>
    /// Wraps the given State elements in a fixed Preferences block that uses Index 5 with Ctrl, Alt
    /// and K. The save test relies on these values: it must change the modifiers itself to see the
    /// save take effect.
    /// </summary>
    public static string Config(string states) {
        return "<Amethyst><Preferences>" +
            "<setting_UseImePrompt>False</setting_UseImePrompt><setting_UseAlwaysActive>True</setting_UseAlwaysActive>" +
            "<setting_UseAutoIdentify>True</setting_UseAutoIdentify><setting_Level>0</setting_Level>" +
            "<setting_UseVisualCue>False</setting_UseVisualCue><setting_UseForceExeResources>True</setting_UseForceExeResources>" +
            "<setting_UseAnimatedResults>False</setting_UseAnimatedResults>" +
            "<WindowsShortcutSettings><Index>5</Index><RequireCtrl>True</RequireCtrl><RequireShift>False</RequireShift>" +
            "<RequireAlt>True</RequireAlt><Key>K</Key></WindowsShortcutSettings>" +
            "</Preferences><States>" + states + "</States></Amethyst>";
    }

    /// <summary>
    /// location and inner are spliced in as raw XML, so inner can hold Shortcut, Keyword and
    /// Argument elements or further State elements, which load as child tiles. The tests bear out
    /// that status becomes the slot and effect the colour slot: State(0, 2, …) loads as Corner.Top
    /// with colour 2.
    /// </summary>
    public static string State(int status, int effect, string location, string inner) {
        return "<State status=\"" + status + "\" effect=\"" + effect + "\"><Location>" + location + "</Location>" + inner + "</State>";
    }

    [Fact]
    public void StartWritesAndLoadsADefaultConfig() {
        // No config text is given, so the start itself must create the file, as the next asserts
        // check.
        using (TestHost test = new TestHost(null))
        using (MessageBoxes boxes = new MessageBoxes(DialogResult.OK)) {
            test.Host.Show();
            Application.DoEvents();

            Assert.True(File.Exists("Amethyst.cfg"));
            Assert.Empty(boxes.Captions);
            Assert.False(test.Host.IsDisposed);
            // After a clean start the selection sits at the root.
            Assert.Same(test.Host.Controller.RootNode, test.Host.Controller.ActiveNode);
            test.Host.Close();
        }
    }

    [Fact]
    public void StartWithABadStatusShowsTheErrorAndEnds() {
        // Status 7 is outside the 0 to 3 range. At start this gives the specific error box, then a
        // second, general load-failure box, and the host is disposed.
        using (TestHost test = new TestHost(Config(State(7, 0, "/bin/sh", ""))))
        using (MessageBoxes boxes = new MessageBoxes(DialogResult.OK)) {
            test.Host.Show();
            Application.DoEvents();

            Assert.Equal(new string[] { Shortcuts.error_title + ": " + Shortcuts.configure_status_error, "配置信息载入失败: 配置信息载入失败，请检查配置信息" }, boxes.Captions);
            Assert.True(test.Host.IsDisposed);
        }
    }

    /// <summary>
    /// The cases are a status that is not a number or is negative, an effect that is not a number
    /// or is above 7, and a Location of one space, which counts as empty. A nested State without
    /// Location fails too, so children are checked like top-level states. A missing status
    /// attribute gives the parse error, not the status error.
    /// </summary>
    [Theory]
    [InlineData("<State status=\"x\" effect=\"0\"><Location>/bin/sh</Location></State>", Shortcuts.configure_status_error)]
    [InlineData("<State status=\"-1\" effect=\"0\"><Location>/bin/sh</Location></State>", Shortcuts.configure_status_error)]
    [InlineData("<State status=\"0\" effect=\"x\"><Location>/bin/sh</Location></State>", Shortcuts.configure_effect_error)]
    [InlineData("<State status=\"0\" effect=\"8\"><Location>/bin/sh</Location></State>", Shortcuts.configure_effect_error)]
    [InlineData("<State status=\"0\" effect=\"0\"><Location> </Location></State>", Shortcuts.configure_location_error)]
    [InlineData("<State status=\"0\" effect=\"0\"><Location>/bin/sh</Location><State status=\"1\" effect=\"0\" /></State>", Shortcuts.configure_location_error)]
    [InlineData("<State effect=\"0\"><Location>/bin/sh</Location></State>", Shortcuts.configure_parse_error)]
    public void LoadErrorsShowTheirMessage(string states, string message) {
        using (TestHost test = new TestHost(Config(states)))
        using (MessageBoxes boxes = new MessageBoxes(DialogResult.OK)) {
            // A direct Load returns false and shows only the specific box, without the extra
            // failure box seen at start.
            Assert.False(test.Load());
            Assert.Equal(new string[] { Shortcuts.error_title + ": " + message }, boxes.Captions);
        }
    }

    [Fact]
    public void SettingsSavedInTheDialogLoadAtTheNextStart() {
        using (TestHost test = new TestHost(null))
        using (MessageBoxes boxes = new MessageBoxes(DialogResult.Yes)) {
            string tool = test.MakeFile("tool.sh");
            string game = test.MakeFile("game.sh");
            // Argument key 65 is Keys.A and Keyword becomes the Keys.Return entry, as the KeyMap
            // asserts below show. The game state has no Shortcut, so its name comes from the file.
            File.WriteAllText("Amethyst.cfg", Config(State(0, 2, tool, "<Shortcut>Tools</Shortcut><Keyword>-k</Keyword><Argument key=\"65\">-a</Argument>" +
                State(1, 5, game, ""))));
            Assert.True(test.Load());

            using (OptionsForm form = new OptionsForm(test.Host)) {
                // With every modifier cleared, quitting answers Yes to the save question. The save
                // is then refused, so the dialog stays open and both captions appear in order.
                form.Show();
                ((ComboBox)TestHost.Get(form, "methodCombo")).SelectedIndex = 5;
                ((CheckBox)TestHost.Get(form, "ctrlCheck")).Checked = false;
                ((CheckBox)TestHost.Get(form, "shiftCheck")).Checked = false;
                ((CheckBox)TestHost.Get(form, "altCheck")).Checked = false;
                // Rebuild Listings, saving with Yes: a save refused for want of a modifier keeps
                // the dialog and the program open.
                TestHost.Call(form, "OnQuitClick", null, System.EventArgs.Empty);
                Assert.True(form.Visible);
                Assert.Equal(new string[] { "Amethyst: Would you like to save your configuration before leaving?", "Amethyst: You must select at least one modifier key for the shortcut." }, boxes.Captions);
                boxes.Captions.Clear();

                ((CheckBox)TestHost.Get(form, "ctrlCheck")).Checked = true;
                ((CheckBox)TestHost.Get(form, "shiftCheck")).Checked = true;
                // Sets the shortcut key to D7 before the real save.
                TestHost.Call(form, "ShowShortcutKey", Keys.D7);
                Assert.True((bool)TestHost.Call(form, "SaveOptions"));
                form.Close();
            }
            Assert.Empty(boxes.Captions);

            // A new controller makes this a true reload from the file.
            OptionsStore store = new OptionsStore(new TileController(test.Host, new PopupTip()), test.Host);
            AppHost.Manager = store;
            Assert.True(store.Load("Amethyst.cfg"));
            Assert.Empty(boxes.Captions);

            KeyMap keys = store.keys;
            // requiresAlt is false although the template had RequireAlt True, which proves the
            // saved file replaced the template's preferences.
            Assert.Equal(new object[] { 5, true, true, false, Keys.D7 }, new object[] { keys.mode, keys.requiresControl, keys.requiresShift, keys.requiresAlt, keys.key });
            // Left and right variants count for a modifier: LControlKey meets Control and
            // RShiftKey meets Shift. Leaving out Shift fails.
            Assert.True(keys.MatchesChord(Pressed(Keys.LControlKey, Keys.RShiftKey, Keys.D7)));
            Assert.False(keys.MatchesChord(Pressed(Keys.LControlKey, Keys.D7)));
            // Three keys: the two required modifiers plus D7.
            Assert.Equal(3, keys.GetRequiredKeyCount());

            TileNode tools = RootOf(store).Children[0];
            Assert.Equal(new object[] { "Tools", tool, Corner.Top, 2, "-k", "-a" }, new object[] { tools.DisplayName, tools.IconPath, tools.Direction, tools.GetColorSlot(), tools.KeyMap[Keys.Return], tools.KeyMap[Keys.A] });
            TileNode games = tools.Children[1];
            // Without a Shortcut, the display name is the file name without its extension: game.sh
            // gives "game".
            Assert.Equal(new object[] { "game", game, Corner.Left, 5, tools }, new object[] { games.DisplayName, games.IconPath, games.Direction, games.GetColorSlot(), games.Parent });
        }
    }

    /// <summary>
    /// Add on an empty slot makes the tile with its title, colour and key rows; row 0 is the
    /// Keyword (Keys.Return).
    /// </summary>
    [Fact]
    public void AddOnAnEmptySlotStoresTitleColourAndKeys() {
        using (TestHost test = new TestHost(null))
        using (MessageBoxes boxes = new MessageBoxes(DialogResult.OK)) {
            Assert.True(test.Load());
            string path = test.MakeFile("editor.sh");
            using (OptionsForm form = new OptionsForm(test.Host)) {
                form.Show();
                TreeView tree = (TreeView)TestHost.Get(form, "nodeTree");
                // Root child 3 is the empty right slot, so the new tile must come out as
                // Corner.Right.
                tree.SelectedNode = tree.Nodes[0].Nodes[3];
                ((TextBox)TestHost.Get(form, "pathBox")).Text = path;
                ((TextBox)TestHost.Get(form, "titleBox")).Text = "Editor";
                ((ComboBox)TestHost.Get(form, "colorCombo")).SelectedIndex = 4;
                // Row 0, set through SetFirstKeyValue, becomes the Keys.Return entry in KeyMap.
                form.SetFirstKeyValue("--new");
                form.AddKeyItem(Keys.B, "--blank");
                TestHost.Call(form, "OnAddClick", null, System.EventArgs.Empty);

                TileNode editor = test.Host.Controller.RootNode.Children[3];
                Assert.Equal(new object[] { "Editor", path, Corner.Right, 4 }, new object[] { editor.DisplayName, editor.IconPath, editor.Direction, editor.GetColorSlot() });
                Assert.Equal(new Dictionary<Keys, string> { { Keys.Return, "--new" }, { Keys.B, "--blank" } }, editor.KeyMap);

                // Add again on the filled tile after deleting the B row: the map loses B.
                ListView keys = (ListView)TestHost.Get(form, "keyList");
                keys.Items.RemoveAt(1);
                // A second Add replaces the KeyMap from the list rather than merging into it, so
                // the deleted B entry disappears.
                TestHost.Call(form, "OnAddClick", null, System.EventArgs.Empty);
                Assert.Equal(new Dictionary<Keys, string> { { Keys.Return, "--new" } }, editor.KeyMap);
            }
            Assert.Empty(boxes.Captions);
        }
    }

    /// <summary>
    /// Add on a filled tile in the hierarchy edits that tile, also after the map view had another
    /// tile selected.
    /// </summary>
    [Fact]
    public void AddOnAFilledTileEditsThatTileAfterAMapVisit() {
        using (TestHost test = new TestHost(null))
        using (MessageBoxes boxes = new MessageBoxes(DialogResult.OK)) {
            string tool = test.MakeFile("tool.sh");
            string game = test.MakeFile("game.sh");
            File.WriteAllText("Amethyst.cfg", Config(State(0, 2, tool, "<Shortcut>Tools</Shortcut>") + State(1, 3, game, "<Shortcut>Games</Shortcut>")));
            Assert.True(test.Load());
            using (OptionsForm form = new OptionsForm(test.Host)) {
                form.Show();
                TreeView tree = (TreeView)TestHost.Get(form, "nodeTree");
                TabControl tabs = (TabControl)TestHost.Get(form, "viewTabs");
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                // Switching to the map view and back with tile 0 selected must not redirect the
                // next Add. The assert checks that tile 0 keeps its name and only tile 1 becomes
                // "Play".
                tabs.SelectedIndex = 1;
                tabs.SelectedIndex = 0;
                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                ((TextBox)TestHost.Get(form, "titleBox")).Text = "Play";
                TestHost.Call(form, "OnAddClick", null, System.EventArgs.Empty);

                TileNode[] tiles = test.Host.Controller.RootNode.Children;
                Assert.Equal(new object[] { "Tools", tool, "Play", game }, new object[] { tiles[0].DisplayName, tiles[0].IconPath, tiles[1].DisplayName, tiles[1].IconPath });
            }
            Assert.Empty(boxes.Captions);
        }
    }

    /// <summary>
    /// Dragging a tile to another slot in the hierarchy moves its child off the corner that now
    /// faces the parent, onto the free one. A swap with a filled tile leaves the empty slots'
    /// images alone, the root takes no drop, and a file dropped on a filled tile replaces its
    /// children with empty slots.
    /// </summary>
    [Fact]
    public void DraggingATileMovesItsChildOffTheFacingCorner() {
        using (TestHost test = new TestHost(null))
        using (MessageBoxes boxes = new MessageBoxes(DialogResult.OK)) {
            string tool = test.MakeFile("tool.sh");
            string game = test.MakeFile("game.sh");
            string edit = test.MakeFile("edit.sh");
            // Tools sits in slot 0 with games in its slot 1, and edit sits in root slot 1.
            File.WriteAllText("Amethyst.cfg", Config(State(0, 0, tool, State(1, 0, game, "")) + State(1, 0, edit, "")));
            Assert.True(test.Load());
            TileNode[] tiles = test.Host.Controller.RootNode.Children;
            TileNode tools = tiles[0];
            TileNode games = tools.Children[1];
            TileNode edits = tiles[1];
            using (OptionsForm form = new OptionsForm(test.Host)) {
                form.Show();
                TreeView tree = (TreeView)TestHost.Get(form, "nodeTree");
                tree.ExpandAll();
                // Tools moves to root slot 3 (Right). Its left side now faces the root, so games
                // leaves slot 1 and lands in slot 2 as Bottom.
                DropOn(form, tree, tree.Nodes[0].Nodes[3], new DataObject(tree.Nodes[0].Nodes[0]));

                Assert.Equal(new object[] { null, tools, Corner.Right }, new object[] { tiles[0], tiles[3], tools.Direction });
                Assert.Equal(new object[] { null, games, Corner.Bottom }, new object[] { tools.Children[1], tools.Children[2], games.Direction });

                ImageList images = (ImageList)TestHost.Get(form, "nodeImages");
                System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();
                // Keeps image 1's bytes so the swap below can be shown to leave it unchanged.
                byte[] emptyLeft = (byte[])converter.ConvertTo(images.Images[1], typeof(byte[]));
                // Dropping edits on the slot tools now holds swaps them: tools goes to Left and
                // edits to Right.
                DropOn(form, tree, tree.Nodes[0].Nodes[3], new DataObject(tree.Nodes[0].Nodes[1]));
                Assert.Equal(new object[] { tools, edits, Corner.Left, Corner.Right }, new object[] { tiles[1], tiles[3], tools.Direction, edits.Direction });
                Assert.Equal(emptyLeft, (byte[])converter.ConvertTo(images.Images[1], typeof(byte[])));

                // A drop on the root node changes nothing and asks nothing.
                DropOn(form, tree, tree.Nodes[0], new DataObject(tree.Nodes[0].Nodes[1]));
                Assert.Equal(new TileNode[] { null, tools, null, edits }, tiles);
                Assert.Empty(boxes.Captions);

                // The file drop asks before overwriting, and the box answers OK. The tile takes
                // the file's name. Its children become three empty slots with null Tags, one for
                // each side except the one facing the root.
                DropOn(form, tree, tree.Nodes[0].Nodes[1], new DataObject(DataFormats.FileDrop, new string[] { edit }));
                Assert.Equal(new string[] { "Notice: Are you sure you want to overwrite this node?" }, boxes.Captions);
                Assert.Equal("edit", tiles[1].DisplayName);
                TreeNodeCollection children = tree.Nodes[0].Nodes[1].Nodes;
                Assert.Equal(new object[] { 3, null, null, null }, new object[] { children.Count, children[0].Tag, children[1].Tag, children[2].Tag });
            }
        }
    }

    static void DropOn(OptionsForm form, TreeView tree, TreeNode target, DataObject data) {
        // The point is 2 pixels inside the target row so a hit test finds it. It is converted to
        // screen coordinates, as DragEventArgs carries screen positions.
        System.Drawing.Point at = tree.PointToScreen(new System.Drawing.Point(target.Bounds.X + 2, target.Bounds.Y + 2));
        TestHost.Call(form, "GraphDragDrop", tree, new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move));
    }

    /// <summary>
    /// Marks each given key as pressed; a key passed twice is stored once.
    /// </summary>
    public static Dictionary<Keys, bool> Pressed(params Keys[] keys) {
        Dictionary<Keys, bool> pressed = new Dictionary<Keys, bool>();
        foreach (Keys key in keys) {
            pressed[key] = true;
        }
        return pressed;
    }

    static TileNode RootOf(OptionsStore store) {
        // Reads the store's private controller to reach the loaded root.
        return ((TileController)TestHost.Get(store, "m_controller")).RootNode;
    }
}
