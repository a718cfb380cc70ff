partial class OptionsForm {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() { this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
      this.mainTabs = new System.Windows.Forms.TabControl();
      this.itemEditorPage = new System.Windows.Forms.TabPage();
      this.itemEditorGroup = new System.Windows.Forms.GroupBox();
      this.editorGroup = new System.Windows.Forms.GroupBox();
      this.colorCombo = new System.Windows.Forms.ComboBox();
      this.colorLabel = new System.Windows.Forms.Label();
      this.addButton = new System.Windows.Forms.Button();
      this.clearButton = new System.Windows.Forms.Button();
      this.keyList = new SuppressingListView();
      this.soundColumn = new System.Windows.Forms.ColumnHeader();
      this.mappingColumn = new System.Windows.Forms.ColumnHeader();
      this.keyMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.playKeyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addKeyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deleteKeyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.keyLabel = new System.Windows.Forms.Label();
      this.browseButton = new System.Windows.Forms.Button();
      this.pathBox = new System.Windows.Forms.TextBox();
      this.imageLabel = new System.Windows.Forms.Label();
      this.titleLabel = new System.Windows.Forms.Label();
      this.titleBox = new System.Windows.Forms.TextBox();
      this.viewTabs = new GradientTabControl();
      this.hierarchyPage = new System.Windows.Forms.TabPage();
      this.nodeTree = new System.Windows.Forms.TreeView();
      this.nodeMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.addFileItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addDirectoryItem = new System.Windows.Forms.ToolStripMenuItem();
      this.nodeMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.clearTargetItem = new System.Windows.Forms.ToolStripMenuItem();
      this.nodeMenuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.openLocationItem = new System.Windows.Forms.ToolStripMenuItem();
      this.nodeImages = new System.Windows.Forms.ImageList(this.components);
      this.mapPage = new System.Windows.Forms.TabPage();
      this.treeEditor = new TreeEditor();
      this.optionsPage = new System.Windows.Forms.TabPage();
      this.optionsGroup = new System.Windows.Forms.GroupBox();
      this.shadowCheck = new System.Windows.Forms.CheckBox();
      this.closeOnReleaseCheck = new System.Windows.Forms.CheckBox();
      this.methodGroup = new System.Windows.Forms.GroupBox();
      this.shortcutLabel = new System.Windows.Forms.Label();
      this.shortcutBox = new System.Windows.Forms.TextBox();
      this.altCheck = new System.Windows.Forms.CheckBox();
      this.ctrlCheck = new System.Windows.Forms.CheckBox();
      this.modifiersLabel = new System.Windows.Forms.Label();
      this.shiftCheck = new System.Windows.Forms.CheckBox();
      this.methodLabel = new System.Windows.Forms.Label();
      this.methodCombo = new System.Windows.Forms.ComboBox();
      this.rebuildButton = new System.Windows.Forms.Button();
      this.launchOnReleaseCheck = new System.Windows.Forms.CheckBox();
      this.animateCheck = new System.Windows.Forms.CheckBox();
      this.fillTitleFromPathCheck = new System.Windows.Forms.CheckBox();
      this.defaultViewGroup = new System.Windows.Forms.GroupBox();
      this.mapDefaultRadio = new System.Windows.Forms.RadioButton();
      this.hierarchyDefaultRadio = new System.Windows.Forms.RadioButton();
      this.startupCheck = new System.Windows.Forms.CheckBox();
      this.aboutPage = new System.Windows.Forms.TabPage();
      this.websiteLink = new System.Windows.Forms.LinkLabel();
      this.logoPicture = new System.Windows.Forms.PictureBox();
      this.selectButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.folderDialog = new System.Windows.Forms.FolderBrowserDialog();
      this.fileDialog = new System.Windows.Forms.OpenFileDialog();
      this.baseImages = new System.Windows.Forms.ImageList(this.components);
      this.infoButton = new System.Windows.Forms.Button();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.topMostButton = new System.Windows.Forms.Button();
      this.topMostImages = new System.Windows.Forms.ImageList(this.components);
      this.quitButton = new System.Windows.Forms.Button();
      this.browseMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.fileFromMapItem = new System.Windows.Forms.ToolStripMenuItem();
      this.fileFromDiskItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mainTabs.SuspendLayout();
      this.itemEditorPage.SuspendLayout();
      this.itemEditorGroup.SuspendLayout();
      this.editorGroup.SuspendLayout();
      this.keyMenu.SuspendLayout();
      this.viewTabs.SuspendLayout();
      this.hierarchyPage.SuspendLayout();
      this.nodeMenu.SuspendLayout();
      this.mapPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.treeEditor)).BeginInit();
      this.optionsPage.SuspendLayout();
      this.optionsGroup.SuspendLayout();
      this.methodGroup.SuspendLayout();
      this.defaultViewGroup.SuspendLayout();
      this.aboutPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.logoPicture)).BeginInit();
      this.browseMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // mainTabs
      // 
      this.mainTabs.Controls.Add(this.itemEditorPage);
      this.mainTabs.Controls.Add(this.optionsPage);
      this.mainTabs.Controls.Add(this.aboutPage);
      this.mainTabs.Dock = System.Windows.Forms.DockStyle.Top;
      this.mainTabs.Location = new System.Drawing.Point(0, 0);
      this.mainTabs.Name = "mainTabs";
      this.mainTabs.SelectedIndex = 0;
      this.mainTabs.Size = new System.Drawing.Size(564, 356);
      this.mainTabs.TabIndex = 2;
      // 
      // itemEditorPage
      // 
      this.itemEditorPage.Controls.Add(this.itemEditorGroup);
      this.itemEditorPage.Location = new System.Drawing.Point(4, 22);
      this.itemEditorPage.Name = "itemEditorPage";
      this.itemEditorPage.Padding = new System.Windows.Forms.Padding(3);
      this.itemEditorPage.Size = new System.Drawing.Size(556, 330);
      this.itemEditorPage.TabIndex = 0;
      this.itemEditorPage.Text = "Item Editor";
      this.itemEditorPage.UseVisualStyleBackColor = true;
      // 
      // itemEditorGroup
      // 
      this.itemEditorGroup.Controls.Add(this.editorGroup);
      this.itemEditorGroup.Controls.Add(this.viewTabs);
      this.itemEditorGroup.Dock = System.Windows.Forms.DockStyle.Fill;
      this.itemEditorGroup.Location = new System.Drawing.Point(3, 3);
      this.itemEditorGroup.Name = "itemEditorGroup";
      this.itemEditorGroup.Size = new System.Drawing.Size(550, 324);
      this.itemEditorGroup.TabIndex = 0;
      this.itemEditorGroup.TabStop = false;
      this.itemEditorGroup.Text = "Item Editor";
      // 
      // editorGroup
      // 
      this.editorGroup.Controls.Add(this.colorCombo);
      this.editorGroup.Controls.Add(this.colorLabel);
      this.editorGroup.Controls.Add(this.addButton);
      this.editorGroup.Controls.Add(this.clearButton);
      this.editorGroup.Controls.Add(this.keyList);
      this.editorGroup.Controls.Add(this.keyLabel);
      this.editorGroup.Controls.Add(this.browseButton);
      this.editorGroup.Controls.Add(this.pathBox);
      this.editorGroup.Controls.Add(this.imageLabel);
      this.editorGroup.Controls.Add(this.titleLabel);
      this.editorGroup.Controls.Add(this.titleBox);
      this.editorGroup.Location = new System.Drawing.Point(294, 14);
      this.editorGroup.Name = "editorGroup";
      this.editorGroup.Size = new System.Drawing.Size(250, 304);
      this.editorGroup.TabIndex = 1;
      this.editorGroup.TabStop = false;
      this.editorGroup.Text = "Editor";
      // 
      // colorCombo
      // 
      this.colorCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.colorCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.colorCombo.FormattingEnabled = true;
      this.colorCombo.ItemHeight = 14;
      this.colorCombo.Items.AddRange(new object[] {
      "No Color",
      "Blue",
      "Green",
      "Yellow",
      "Orange",
      "Red",
      "Purple",
      "Gray"});
      this.colorCombo.Location = new System.Drawing.Point(61, 78);
      this.colorCombo.Name = "colorCombo";
      this.colorCombo.Size = new System.Drawing.Size(183, 20);
      this.colorCombo.TabIndex = 10;
      this.colorCombo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.DrawColorItem);
      this.colorCombo.SelectedIndexChanged += new System.EventHandler(this.OnColorChanged);
      // 
      // colorLabel
      // 
      this.colorLabel.AutoSize = true;
      this.colorLabel.Location = new System.Drawing.Point(16, 81);
      this.colorLabel.Name = "colorLabel";
      this.colorLabel.Size = new System.Drawing.Size(43, 12);
      this.colorLabel.TabIndex = 9;
      this.colorLabel.Text = "Color:";
      // 
      // addButton
      // 
      this.addButton.Location = new System.Drawing.Point(148, 275);
      this.addButton.Name = "addButton";
      this.addButton.Size = new System.Drawing.Size(45, 23);
      this.addButton.TabIndex = 8;
      this.addButton.Text = "Add";
      this.addButton.UseVisualStyleBackColor = true;
      this.addButton.Click += new System.EventHandler(this.OnAddClick);
      // 
      // clearButton
      // 
      this.clearButton.Location = new System.Drawing.Point(199, 275);
      this.clearButton.Name = "clearButton";
      this.clearButton.Size = new System.Drawing.Size(45, 23);
      this.clearButton.TabIndex = 7;
      this.clearButton.Text = "Clear";
      this.clearButton.UseVisualStyleBackColor = true;
      this.clearButton.Click += new System.EventHandler(this.OnClearClick);
      // 
      // keyList
      // 
      this.keyList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
      this.soundColumn,
      this.mappingColumn});
      this.keyList.ContextMenuStrip = this.keyMenu;
      this.keyList.FullRowSelect = true;
      this.keyList.Location = new System.Drawing.Point(29, 125);
      this.keyList.Name = "keyList";
      this.keyList.Size = new System.Drawing.Size(215, 147);
      this.keyList.TabIndex = 6;
      this.keyList.UseCompatibleStateImageBehavior = false;
      this.keyList.View = System.Windows.Forms.View.Details;
      this.keyList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.AmbientKeyDoubleClick);
      // 
      // soundColumn
      // 
      this.soundColumn.Text = "Sound";
      this.soundColumn.Width = 46;
      // 
      // mappingColumn
      // 
      this.mappingColumn.Text = "Mapping";
      this.mappingColumn.Width = 165;
      // 
      // keyMenu
      // 
      this.keyMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
      this.playKeyMenuItem,
      this.addKeyMenuItem,
      this.deleteKeyMenuItem});
      this.keyMenu.Name = "keyMenu";
      this.keyMenu.Size = new System.Drawing.Size(120, 70);
      this.keyMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnKeyMenuOpening);
      // 
      // playKeyMenuItem
      // 
      this.playKeyMenuItem.Image = ImageResources.GetBitmap20();
      this.playKeyMenuItem.Name = "playKeyMenuItem";
      this.playKeyMenuItem.Size = new System.Drawing.Size(119, 22);
      this.playKeyMenuItem.Text = "&Play";
      this.playKeyMenuItem.Click += new System.EventHandler(this.OnPlayKeyClick);
      // 
      // addKeyMenuItem
      // 
      this.addKeyMenuItem.Image = ImageResources.GetBitmap1();
      this.addKeyMenuItem.Name = "addKeyMenuItem";
      this.addKeyMenuItem.Size = new System.Drawing.Size(119, 22);
      this.addKeyMenuItem.Text = "&Add";
      this.addKeyMenuItem.Click += new System.EventHandler(this.OnAddKeyClick);
      // 
      // deleteKeyMenuItem
      // 
      this.deleteKeyMenuItem.Image = ImageResources.GetBitmap5();
      this.deleteKeyMenuItem.Name = "deleteKeyMenuItem";
      this.deleteKeyMenuItem.Size = new System.Drawing.Size(119, 22);
      this.deleteKeyMenuItem.Text = "&Delete";
      this.deleteKeyMenuItem.Click += new System.EventHandler(this.OnDeleteKeyClick);
      // 
      // keyLabel
      // 
      this.keyLabel.AutoSize = true;
      this.keyLabel.Location = new System.Drawing.Point(16, 107);
      this.keyLabel.Name = "keyLabel";
      this.keyLabel.Size = new System.Drawing.Size(66, 12);
      this.keyLabel.TabIndex = 5;
      this.keyLabel.Text = "Ambient Key:";
      // 
      // browseButton
      // 
      this.browseButton.Location = new System.Drawing.Point(218, 50);
      this.browseButton.Name = "browseButton";
      this.browseButton.Size = new System.Drawing.Size(26, 19);
      this.browseButton.TabIndex = 4;
      this.browseButton.Text = "...";
      this.browseButton.UseVisualStyleBackColor = true;
      this.browseButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnBrowseMouseUp);
      // 
      // pathBox
      // 
      this.pathBox.AllowDrop = true;
      this.pathBox.Location = new System.Drawing.Point(61, 50);
      this.pathBox.Name = "pathBox";
      this.pathBox.Size = new System.Drawing.Size(151, 19);
      this.pathBox.TabIndex = 3;
      // 
      // imageLabel
      // 
      this.imageLabel.AutoSize = true;
      this.imageLabel.Location = new System.Drawing.Point(16, 53);
      this.imageLabel.Name = "imageLabel";
      this.imageLabel.Size = new System.Drawing.Size(41, 12);
      this.imageLabel.TabIndex = 2;
      this.imageLabel.Text = "Image:";
      // 
      // titleLabel
      // 
      this.titleLabel.AutoSize = true;
      this.titleLabel.Location = new System.Drawing.Point(16, 25);
      this.titleLabel.Name = "titleLabel";
      this.titleLabel.Size = new System.Drawing.Size(31, 12);
      this.titleLabel.TabIndex = 1;
      this.titleLabel.Text = "Title:";
      // 
      // titleBox
      // 
      this.titleBox.Location = new System.Drawing.Point(61, 22);
      this.titleBox.Name = "titleBox";
      this.titleBox.Size = new System.Drawing.Size(183, 19);
      this.titleBox.TabIndex = 0;
      // 
      // viewTabs
      // 
      this.viewTabs.Alignment = System.Windows.Forms.TabAlignment.Bottom;
      this.viewTabs.Controls.Add(this.hierarchyPage);
      this.viewTabs.Controls.Add(this.mapPage);
      this.viewTabs.ItemSize = new System.Drawing.Size(85, 22);
      this.viewTabs.Location = new System.Drawing.Point(6, 18);
      this.viewTabs.Name = "viewTabs";
      this.viewTabs.SelectedIndex = 0;
      this.viewTabs.Size = new System.Drawing.Size(276, 298);
      this.viewTabs.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
      this.viewTabs.TabIndex = 0;
      this.viewTabs.Selected += new System.Windows.Forms.TabControlEventHandler(this.ViewTabs_Selected);
      // 
      // hierarchyPage
      // 
      this.hierarchyPage.Controls.Add(this.nodeTree);
      this.hierarchyPage.Location = new System.Drawing.Point(4, 4);
      this.hierarchyPage.Margin = new System.Windows.Forms.Padding(0);
      this.hierarchyPage.Name = "hierarchyPage";
      this.hierarchyPage.Size = new System.Drawing.Size(268, 268);
      this.hierarchyPage.TabIndex = 1;
      this.hierarchyPage.Text = "Hierarchial View";
      this.hierarchyPage.UseVisualStyleBackColor = true;
      // 
      // nodeTree
      // 
      this.nodeTree.AllowDrop = true;
      this.nodeTree.ContextMenuStrip = this.nodeMenu;
      this.nodeTree.Dock = System.Windows.Forms.DockStyle.Fill;
      this.nodeTree.FullRowSelect = true;
      this.nodeTree.HideSelection = false;
      this.nodeTree.ImageIndex = 0;
      this.nodeTree.ImageList = this.nodeImages;
      this.nodeTree.ItemHeight = 20;
      this.nodeTree.Location = new System.Drawing.Point(0, 0);
      this.nodeTree.Name = "nodeTree";
      this.nodeTree.SelectedImageIndex = 0;
      this.nodeTree.ShowPlusMinus = false;
      this.nodeTree.ShowRootLines = false;
      this.nodeTree.Size = new System.Drawing.Size(268, 268);
      this.nodeTree.TabIndex = 0;
      this.nodeTree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.GraphItemDrag);
      this.nodeTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.GraphDragDrop);
      this.nodeTree.DragOver += new System.Windows.Forms.DragEventHandler(this.GraphDragOver);
      this.nodeTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GraphMouseDown);
      // 
      // nodeMenu
      // 
      this.nodeMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
      this.addFileItem,
      this.addDirectoryItem,
      this.nodeMenuSeparator1,
      this.clearTargetItem,
      this.nodeMenuSeparator2,
      this.openLocationItem});
      this.nodeMenu.Name = "nodeMenu";
      this.nodeMenu.Size = new System.Drawing.Size(287, 104);
      this.nodeMenu.Opening += new System.ComponentModel.CancelEventHandler(this.NodeMenu_Opening);
      // 
      // addFileItem
      // 
      this.addFileItem.Image = ImageResources.GetBitmap19();
      this.addFileItem.Name = "addFileItem";
      this.addFileItem.Size = new System.Drawing.Size(286, 22);
      this.addFileItem.Text = "Add Selected File from Map";
      this.addFileItem.Click += new System.EventHandler(this.OnAddFileClick);
      // 
      // addDirectoryItem
      // 
      this.addDirectoryItem.Image = ImageResources.GetBitmap10();
      this.addDirectoryItem.Name = "addDirectoryItem";
      this.addDirectoryItem.Size = new System.Drawing.Size(286, 22);
      this.addDirectoryItem.Text = "Add Directory to Node";
      this.addDirectoryItem.Click += new System.EventHandler(this.OnAddDirectoryClick);
      // 
      // nodeMenuSeparator1
      // 
      this.nodeMenuSeparator1.Name = "nodeMenuSeparator1";
      this.nodeMenuSeparator1.Size = new System.Drawing.Size(283, 6);
      // 
      // clearTargetItem
      // 
      this.clearTargetItem.Image = ImageResources.GetBitmap5();
      this.clearTargetItem.Name = "clearTargetItem";
      this.clearTargetItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
      this.clearTargetItem.Size = new System.Drawing.Size(286, 22);
      this.clearTargetItem.Text = "&Delete"; 
      this.clearTargetItem.Click += new System.EventHandler(this.OnClearTargetClick);
      // 
      // nodeMenuSeparator2
      // 
      this.nodeMenuSeparator2.Name = "nodeMenuSeparator2";
      this.nodeMenuSeparator2.Size = new System.Drawing.Size(283, 6);
      // 
      // openLocationItem
      // 
      this.openLocationItem.Image = ImageResources.GetBitmap11();
      this.openLocationItem.Name = "openLocationItem";
      this.openLocationItem.Size = new System.Drawing.Size(286, 22);
      this.openLocationItem.Text = "Open File Location";
      this.openLocationItem.Click += new System.EventHandler(this.OnOpenLocationClick);
      // 
      // nodeImages
      // 
      this.nodeImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      this.nodeImages.ImageSize = new System.Drawing.Size(16, 16);
      this.nodeImages.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // mapPage
      // 
      this.mapPage.Controls.Add(this.treeEditor);
      this.mapPage.Location = new System.Drawing.Point(4, 4);
      this.mapPage.Margin = new System.Windows.Forms.Padding(0);
      this.mapPage.Name = "mapPage";
      this.mapPage.Size = new System.Drawing.Size(268, 268);
      this.mapPage.TabIndex = 0;
      this.mapPage.Text = "Map Listing View";
      this.mapPage.UseVisualStyleBackColor = true;
      // 
      // treeEditor
      // 
      this.treeEditor.AllowDrop = true;
      this.treeEditor.Location = new System.Drawing.Point(0, 0);
      this.treeEditor.Name = "treeEditor";
      this.treeEditor.SetOptionsForm(null);
      this.treeEditor.Size = new System.Drawing.Size(268, 268);
      this.treeEditor.TabIndex = 1;
      this.treeEditor.TabStop = false;
      // 
      // optionsPage
      // 
      this.optionsPage.Controls.Add(this.optionsGroup);
      this.optionsPage.Location = new System.Drawing.Point(4, 22);
      this.optionsPage.Name = "optionsPage";
      this.optionsPage.Padding = new System.Windows.Forms.Padding(3);
      this.optionsPage.Size = new System.Drawing.Size(556, 330);
      this.optionsPage.TabIndex = 1;
      this.optionsPage.Text = "Options";
      this.optionsPage.UseVisualStyleBackColor = true;
      // 
      // optionsGroup
      // 
      this.optionsGroup.Controls.Add(this.shadowCheck);
      this.optionsGroup.Controls.Add(this.closeOnReleaseCheck);
      this.optionsGroup.Controls.Add(this.methodGroup);
      this.optionsGroup.Controls.Add(this.rebuildButton);
      this.optionsGroup.Controls.Add(this.launchOnReleaseCheck);
      this.optionsGroup.Controls.Add(this.animateCheck);
      this.optionsGroup.Controls.Add(this.fillTitleFromPathCheck);
      this.optionsGroup.Controls.Add(this.defaultViewGroup);
      this.optionsGroup.Controls.Add(this.startupCheck);
      this.optionsGroup.Dock = System.Windows.Forms.DockStyle.Fill;
      this.optionsGroup.Location = new System.Drawing.Point(3, 3);
      this.optionsGroup.Name = "optionsGroup";
      this.optionsGroup.Size = new System.Drawing.Size(550, 324);
      this.optionsGroup.TabIndex = 0;
      this.optionsGroup.TabStop = false;
      this.optionsGroup.Text = "Options";
      // 
      // shadowCheck
      // 
      this.shadowCheck.AutoSize = true;
      this.shadowCheck.Location = new System.Drawing.Point(27, 140);
      this.shadowCheck.Name = "shadowCheck";
      this.shadowCheck.Size = new System.Drawing.Size(93, 16);
      this.shadowCheck.TabIndex = 8;
      this.shadowCheck.Text = "Show Hidden";
      this.shadowCheck.UseVisualStyleBackColor = true;
      // 
      // closeOnReleaseCheck
      // 
      this.closeOnReleaseCheck.AutoSize = true;
      this.closeOnReleaseCheck.Checked = true;
      this.closeOnReleaseCheck.CheckState = System.Windows.Forms.CheckState.Checked;
      this.closeOnReleaseCheck.Location = new System.Drawing.Point(27, 118);
      this.closeOnReleaseCheck.Name = "closeOnReleaseCheck";
      this.closeOnReleaseCheck.Size = new System.Drawing.Size(210, 16);
      this.closeOnReleaseCheck.TabIndex = 7;
      this.closeOnReleaseCheck.Text = "Save and Restore Configuration on Start";
      this.closeOnReleaseCheck.UseVisualStyleBackColor = true;
      this.closeOnReleaseCheck.CheckedChanged += new System.EventHandler(this.OnRestoreConfigChanged);
      // 
      // methodGroup
      // 
      this.methodGroup.Controls.Add(this.shortcutLabel);
      this.methodGroup.Controls.Add(this.shortcutBox);
      this.methodGroup.Controls.Add(this.altCheck);
      this.methodGroup.Controls.Add(this.ctrlCheck);
      this.methodGroup.Controls.Add(this.modifiersLabel);
      this.methodGroup.Controls.Add(this.shiftCheck);
      this.methodGroup.Controls.Add(this.methodLabel);
      this.methodGroup.Controls.Add(this.methodCombo);
      this.methodGroup.Location = new System.Drawing.Point(279, 18);
      this.methodGroup.Name = "methodGroup";
      this.methodGroup.Size = new System.Drawing.Size(265, 163);
      this.methodGroup.TabIndex = 6;
      this.methodGroup.TabStop = false;
      this.methodGroup.Text = "Method";
      // 
      // shortcutLabel
      // 
      this.shortcutLabel.AutoSize = true;
      this.shortcutLabel.Location = new System.Drawing.Point(90, 126);
      this.shortcutLabel.Name = "shortcutLabel";
      this.shortcutLabel.Size = new System.Drawing.Size(27, 12);
      this.shortcutLabel.TabIndex = 7;
      this.shortcutLabel.Text = "Key:";
      // 
      // shortcutBox
      // 
      this.shortcutBox.Location = new System.Drawing.Point(123, 123);
      this.shortcutBox.Name = "shortcutBox";
      this.shortcutBox.Size = new System.Drawing.Size(97, 19);
      this.shortcutBox.TabIndex = 6;
      this.shortcutBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ShortcutBox_KeyDown);
      this.shortcutBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ShortcutBox_PreviewKeyDown);
      // 
      // altCheck
      // 
      this.altCheck.AutoSize = true;
      this.altCheck.Location = new System.Drawing.Point(92, 100);
      this.altCheck.Name = "altCheck";
      this.altCheck.Size = new System.Drawing.Size(39, 16);
      this.altCheck.TabIndex = 5;
      this.altCheck.Text = "Alt";
      this.altCheck.UseVisualStyleBackColor = true;
      // 
      // ctrlCheck
      // 
      this.ctrlCheck.AutoSize = true;
      this.ctrlCheck.Location = new System.Drawing.Point(92, 78);
      this.ctrlCheck.Name = "ctrlCheck";
      this.ctrlCheck.Size = new System.Drawing.Size(48, 16);
      this.ctrlCheck.TabIndex = 4;
      this.ctrlCheck.Text = "Ctrl";
      this.ctrlCheck.UseVisualStyleBackColor = true;
      // 
      // modifiersLabel
      // 
      this.modifiersLabel.AutoSize = true;
      this.modifiersLabel.Location = new System.Drawing.Point(17, 57);
      this.modifiersLabel.Name = "modifiersLabel";
      this.modifiersLabel.Size = new System.Drawing.Size(61, 12);
      this.modifiersLabel.TabIndex = 3;
      this.modifiersLabel.Text = "Modifiers:";
      // 
      // shiftCheck
      // 
      this.shiftCheck.AutoSize = true;
      this.shiftCheck.Location = new System.Drawing.Point(92, 56);
      this.shiftCheck.Name = "shiftCheck";
      this.shiftCheck.Size = new System.Drawing.Size(43, 16);
      this.shiftCheck.TabIndex = 2;
      this.shiftCheck.Text = "Shift";
      this.shiftCheck.UseVisualStyleBackColor = true;
      // 
      // methodLabel
      // 
      this.methodLabel.AutoSize = true;
      this.methodLabel.Location = new System.Drawing.Point(17, 25);
      this.methodLabel.Name = "methodLabel";
      this.methodLabel.Size = new System.Drawing.Size(48, 12);
      this.methodLabel.TabIndex = 1;
      this.methodLabel.Text = "Method:";
      // 
      // methodCombo
      // 
      this.methodCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.methodCombo.FormattingEnabled = true;
      this.methodCombo.Items.AddRange(new object[] {
      "Single Click",
      "Double Click",
      "Middle Single Click",
      "Middle Double Click",
      "Right Single Click",
      "Keyboard Shortcut"});
      this.methodCombo.Location = new System.Drawing.Point(71, 21);
      this.methodCombo.Name = "methodCombo";
      this.methodCombo.Size = new System.Drawing.Size(149, 20);
      this.methodCombo.TabIndex = 0;
      this.methodCombo.SelectedIndexChanged += new System.EventHandler(this.OnMethodChanged);
      // 
      // rebuildButton
      // 
      this.rebuildButton.Image = ImageResources.GetBitmap8();
      this.rebuildButton.Location = new System.Drawing.Point(426, 293);
      this.rebuildButton.Name = "rebuildButton";
      this.rebuildButton.Size = new System.Drawing.Size(118, 25);
      this.rebuildButton.TabIndex = 5;
      this.rebuildButton.Text = "Rebuild Listings";
      this.rebuildButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.rebuildButton.UseVisualStyleBackColor = true;
      this.rebuildButton.Click += new System.EventHandler(this.OnQuitClick);
      // 
      // launchOnReleaseCheck
      // 
      this.launchOnReleaseCheck.AutoSize = true;
      this.launchOnReleaseCheck.Location = new System.Drawing.Point(27, 96);
      this.launchOnReleaseCheck.Name = "launchOnReleaseCheck";
      this.launchOnReleaseCheck.Size = new System.Drawing.Size(191, 16);
      this.launchOnReleaseCheck.TabIndex = 4;
      this.launchOnReleaseCheck.Text = "Save and Restore Notes on Start";
      this.launchOnReleaseCheck.UseVisualStyleBackColor = true;
      // 
      // animateCheck
      // 
      this.animateCheck.AutoSize = true;
      this.animateCheck.Checked = true;
      this.animateCheck.CheckState = System.Windows.Forms.CheckState.Checked;
      this.animateCheck.Location = new System.Drawing.Point(27, 74);
      this.animateCheck.Name = "animateCheck";
      this.animateCheck.Size = new System.Drawing.Size(233, 16);
      this.animateCheck.TabIndex = 3;
      this.animateCheck.Text = "Always open in edit mode (no preview)";
      this.animateCheck.UseVisualStyleBackColor = true;
      // 
      // fillTitleFromPathCheck
      // 
      this.fillTitleFromPathCheck.AutoSize = true;
      this.fillTitleFromPathCheck.Checked = true;
      this.fillTitleFromPathCheck.CheckState = System.Windows.Forms.CheckState.Checked;
      this.fillTitleFromPathCheck.Location = new System.Drawing.Point(27, 52);
      this.fillTitleFromPathCheck.Name = "fillTitleFromPathCheck";
      this.fillTitleFromPathCheck.Size = new System.Drawing.Size(156, 16);
      this.fillTitleFromPathCheck.TabIndex = 2;
      this.fillTitleFromPathCheck.Text = "Sort favorites alphabetically";
      this.fillTitleFromPathCheck.UseVisualStyleBackColor = true;
      // 
      // defaultViewGroup
      // 
      this.defaultViewGroup.Controls.Add(this.mapDefaultRadio);
      this.defaultViewGroup.Controls.Add(this.hierarchyDefaultRadio);
      this.defaultViewGroup.Location = new System.Drawing.Point(17, 168);
      this.defaultViewGroup.Name = "defaultViewGroup";
      this.defaultViewGroup.Size = new System.Drawing.Size(224, 65);
      this.defaultViewGroup.TabIndex = 1;
      this.defaultViewGroup.TabStop = false;
      this.defaultViewGroup.Text = "Default Application";
      // 
      // mapDefaultRadio
      // 
      this.mapDefaultRadio.AutoSize = true;
      this.mapDefaultRadio.Location = new System.Drawing.Point(21, 40);
      this.mapDefaultRadio.Name = "mapDefaultRadio";
      this.mapDefaultRadio.Size = new System.Drawing.Size(111, 16);
      this.mapDefaultRadio.TabIndex = 1;
      this.mapDefaultRadio.Text = "WordPad (large)";
      this.mapDefaultRadio.UseVisualStyleBackColor = true;
      // 
      // hierarchyDefaultRadio
      // 
      this.hierarchyDefaultRadio.AutoSize = true;
      this.hierarchyDefaultRadio.Checked = true;
      this.hierarchyDefaultRadio.Location = new System.Drawing.Point(21, 18);
      this.hierarchyDefaultRadio.Name = "hierarchyDefaultRadio";
      this.hierarchyDefaultRadio.Size = new System.Drawing.Size(83, 16);
      this.hierarchyDefaultRadio.TabIndex = 0;
      this.hierarchyDefaultRadio.TabStop = true;
      this.hierarchyDefaultRadio.Text = "Notice";
      this.hierarchyDefaultRadio.UseVisualStyleBackColor = true;
      // 
      // startupCheck
      // 
      this.startupCheck.AutoSize = true;
      this.startupCheck.Location = new System.Drawing.Point(27, 30);
      this.startupCheck.Name = "startupCheck";
      this.startupCheck.Size = new System.Drawing.Size(214, 16);
      this.startupCheck.TabIndex = 0;
      this.startupCheck.Text = "Load Amethyst on Windows Startup+Login";
      this.startupCheck.UseVisualStyleBackColor = true;
      this.startupCheck.CheckedChanged += new System.EventHandler(this.OnStartupCheckChanged);
      // 
      // aboutPage
      // 
      this.aboutPage.Controls.Add(this.websiteLink);
      this.aboutPage.Controls.Add(this.logoPicture);
      this.aboutPage.Location = new System.Drawing.Point(4, 22);
      this.aboutPage.Name = "aboutPage";
      this.aboutPage.Padding = new System.Windows.Forms.Padding(3);
      this.aboutPage.Size = new System.Drawing.Size(556, 330);
      this.aboutPage.TabIndex = 2;
      this.aboutPage.Text = "About";
      this.aboutPage.UseVisualStyleBackColor = true;
      // 
      // websiteLink
      // 
      this.websiteLink.AutoSize = true;
      this.websiteLink.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.websiteLink.Location = new System.Drawing.Point(286, 120);
      this.websiteLink.Name = "websiteLink";
      this.websiteLink.Size = new System.Drawing.Size(231, 15);
      this.websiteLink.TabIndex = 1;
      this.websiteLink.TabStop = true;
      this.websiteLink.Text = "http://www.tools.example";
      this.websiteLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Lbl_LinkClicked);
      // 
      // logoPicture
      // 
      this.logoPicture.Image = ((System.Drawing.Image)(resources.GetObject("logoPicture.Image")));
      this.logoPicture.Location = new System.Drawing.Point(21, 18);
      this.logoPicture.Name = "logoPicture";
      this.logoPicture.Size = new System.Drawing.Size(510, 145);
      this.logoPicture.TabIndex = 0;
      this.logoPicture.TabStop = false;
      // 
      // selectButton
      // 
      this.selectButton.Location = new System.Drawing.Point(470, 358);
      this.selectButton.Name = "selectButton";
      this.selectButton.Size = new System.Drawing.Size(90, 25);
      this.selectButton.TabIndex = 5;
      this.selectButton.Text = "Select";
      this.selectButton.UseVisualStyleBackColor = true;
      this.selectButton.Click += new System.EventHandler(this.OnCloseClick);
      // 
      // cancelButton
      // 
      this.cancelButton.Location = new System.Drawing.Point(378, 358);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(90, 25);
      this.cancelButton.TabIndex = 4;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      this.cancelButton.Click += new System.EventHandler(this.OnSaveAndCloseClick);
      // 
      // folderDialog
      // 
      this.folderDialog.Description = "Select a directory to replace this node\'s file with.";
      // 
      // fileDialog
      // 
      this.fileDialog.DefaultExt = "*";
      this.fileDialog.Filter = "All files (*.*)|*.*";
      this.fileDialog.RestoreDirectory = true;
      // 
      // baseImages
      // 
      this.baseImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("baseImages.ImageStream")));
      this.baseImages.TransparentColor = System.Drawing.Color.Transparent;
      this.baseImages.Images.SetKeyName(0, "mixed.ico");
      this.baseImages.Images.SetKeyName(1, "folder.ico");
      this.baseImages.Images.SetKeyName(2, "file.ico");
      this.baseImages.Images.SetKeyName(3, "plugin.ico");
      // 
      // infoButton
      // 
      this.infoButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.ButtonFace;
      this.infoButton.FlatAppearance.BorderSize = 0;
      this.infoButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ActiveCaption;
      this.infoButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
      this.infoButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.infoButton.Image = ImageResources.GetBitmap15();
      this.infoButton.Location = new System.Drawing.Point(544, 1);
      this.infoButton.Name = "infoButton";
      this.infoButton.Size = new System.Drawing.Size(16, 16);
      this.infoButton.TabIndex = 7;
      this.toolTip.SetToolTip(this.infoButton, "Website");
      this.infoButton.UseVisualStyleBackColor = true;
      this.infoButton.Click += new System.EventHandler(this.info_Click);
      // 
      // topMostButton
      // 
      this.topMostButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.ButtonFace;
      this.topMostButton.FlatAppearance.BorderSize = 0;
      this.topMostButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ActiveCaption;
      this.topMostButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
      this.topMostButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.topMostButton.ImageIndex = 0;
      this.topMostButton.ImageList = this.topMostImages;
      this.topMostButton.Location = new System.Drawing.Point(522, 1);
      this.topMostButton.Name = "topMostButton";
      this.topMostButton.Size = new System.Drawing.Size(16, 16);
      this.topMostButton.TabIndex = 9;
      this.toolTip.SetToolTip(this.topMostButton, "Always on top");
      this.topMostButton.UseVisualStyleBackColor = true;
      this.topMostButton.Click += new System.EventHandler(this.ontop_Click);
      // 
      // topMostImages
      // 
      this.topMostImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("topMostImages.ImageStream")));
      this.topMostImages.TransparentColor = System.Drawing.Color.Transparent;
      this.topMostImages.Images.SetKeyName(0, "[DarkRed]Arrow.ico");
      this.topMostImages.Images.SetKeyName(1, "[Firebrick]Arrow.ico");
      // 
      // quitButton
      // 
      this.quitButton.Location = new System.Drawing.Point(286, 358);
      this.quitButton.Name = "quitButton";
      this.quitButton.Size = new System.Drawing.Size(90, 25);
      this.quitButton.TabIndex = 8;
      this.quitButton.Text = "Quit";
      this.quitButton.UseVisualStyleBackColor = true;
      this.quitButton.Click += new System.EventHandler(this.OnSaveClick);
      // 
      // browseMenu
      // 
      this.browseMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
      this.fileFromMapItem,
      this.fileFromDiskItem});
      this.browseMenu.Name = "browseMenu";
      this.browseMenu.Size = new System.Drawing.Size(167, 48);
      // 
      // fileFromMapItem
      // 
      this.fileFromMapItem.Image = ImageResources.GetBitmap19();
      this.fileFromMapItem.Name = "fileFromMapItem";
      this.fileFromMapItem.Size = new System.Drawing.Size(166, 22);
      this.fileFromMapItem.Text = "File from &Map...";
      this.fileFromMapItem.Click += new System.EventHandler(this.OnBrowseFileClick);
      // 
      // fileFromDiskItem
      // 
      this.fileFromDiskItem.Image = ImageResources.GetBitmap10();
      this.fileFromDiskItem.Name = "fileFromDiskItem";
      this.fileFromDiskItem.Size = new System.Drawing.Size(166, 22);
      this.fileFromDiskItem.Text = "File from &Disk...";
      this.fileFromDiskItem.Click += new System.EventHandler(this.OnBrowseFolderClick);
      // 
      // OptionsForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(564, 386);
      this.Controls.Add(this.topMostButton);
      this.Controls.Add(this.quitButton);
      this.Controls.Add(this.infoButton);
      this.Controls.Add(this.mainTabs);
      this.Controls.Add(this.selectButton);
      this.Controls.Add(this.cancelButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "OptionsForm";
      this.Text = "Data Manager";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OptionsForm_FormClosed);
      this.Load += new System.EventHandler(this.OptionsForm_Load);
      this.mainTabs.ResumeLayout(false);
      this.itemEditorPage.ResumeLayout(false);
      this.itemEditorGroup.ResumeLayout(false);
      this.editorGroup.ResumeLayout(false);
      this.editorGroup.PerformLayout();
      this.keyMenu.ResumeLayout(false);
      this.viewTabs.ResumeLayout(false);
      this.hierarchyPage.ResumeLayout(false);
      this.nodeMenu.ResumeLayout(false);
      this.mapPage.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.treeEditor)).EndInit();
      this.optionsPage.ResumeLayout(false);
      this.optionsGroup.ResumeLayout(false);
      this.optionsGroup.PerformLayout();
      this.methodGroup.ResumeLayout(false);
      this.methodGroup.PerformLayout();
      this.defaultViewGroup.ResumeLayout(false);
      this.defaultViewGroup.PerformLayout();
      this.aboutPage.ResumeLayout(false);
      this.aboutPage.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.logoPicture)).EndInit();
      this.browseMenu.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.TabPage itemEditorPage;
    private System.Windows.Forms.TabPage optionsPage;
    private System.Windows.Forms.TabPage aboutPage;
    private System.Windows.Forms.LinkLabel websiteLink;
    private System.Windows.Forms.PictureBox logoPicture;
    private System.Windows.Forms.Button selectButton;
    private System.Windows.Forms.Button cancelButton;
    internal System.Windows.Forms.TabControl mainTabs;
    private System.Windows.Forms.GroupBox optionsGroup;
    private System.Windows.Forms.CheckBox startupCheck;
    private System.Windows.Forms.GroupBox itemEditorGroup;
    private GradientTabControl viewTabs;
    private System.Windows.Forms.TabPage mapPage;
    private TreeEditor treeEditor;
    private System.Windows.Forms.TabPage hierarchyPage;
    private System.Windows.Forms.TreeView nodeTree;
    private System.Windows.Forms.GroupBox editorGroup;
    private System.Windows.Forms.ImageList nodeImages;
    private System.Windows.Forms.GroupBox defaultViewGroup;
    private System.Windows.Forms.RadioButton mapDefaultRadio;
    private System.Windows.Forms.RadioButton hierarchyDefaultRadio;
    private System.Windows.Forms.Label titleLabel;
    private System.Windows.Forms.TextBox titleBox;
    private System.Windows.Forms.Button browseButton;
    private System.Windows.Forms.TextBox pathBox;
    private System.Windows.Forms.Label imageLabel;
    private System.Windows.Forms.Label keyLabel;
    private SuppressingListView keyList;
    private System.Windows.Forms.ColumnHeader soundColumn;
    private System.Windows.Forms.ColumnHeader mappingColumn;
    private System.Windows.Forms.CheckBox fillTitleFromPathCheck;
    private System.Windows.Forms.Button addButton;
    private System.Windows.Forms.Button clearButton;
    private System.Windows.Forms.CheckBox animateCheck;
    private System.Windows.Forms.ContextMenuStrip nodeMenu;
    private System.Windows.Forms.ToolStripMenuItem clearTargetItem;
    private System.Windows.Forms.ToolStripMenuItem addFileItem;
    private System.Windows.Forms.ToolStripMenuItem addDirectoryItem;
    private System.Windows.Forms.FolderBrowserDialog folderDialog;
    private System.Windows.Forms.OpenFileDialog fileDialog;
    private System.Windows.Forms.ImageList baseImages;
    private System.Windows.Forms.CheckBox launchOnReleaseCheck;
    private System.Windows.Forms.Button infoButton;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.Button rebuildButton;
    private System.Windows.Forms.Button quitButton;
    private System.Windows.Forms.ToolStripSeparator nodeMenuSeparator1;
    private System.Windows.Forms.ContextMenuStrip browseMenu;
    private System.Windows.Forms.ToolStripMenuItem fileFromMapItem;
    private System.Windows.Forms.ToolStripMenuItem fileFromDiskItem;
    private System.Windows.Forms.ContextMenuStrip keyMenu;
    private System.Windows.Forms.ToolStripMenuItem addKeyMenuItem;
    private System.Windows.Forms.ToolStripMenuItem deleteKeyMenuItem;
    private System.Windows.Forms.ToolStripMenuItem playKeyMenuItem;
    private System.Windows.Forms.ToolStripSeparator nodeMenuSeparator2;
    private System.Windows.Forms.ToolStripMenuItem openLocationItem;
    private System.Windows.Forms.GroupBox methodGroup;
    private System.Windows.Forms.Label methodLabel;
    private System.Windows.Forms.ComboBox methodCombo;
    private System.Windows.Forms.CheckBox altCheck;
    private System.Windows.Forms.CheckBox ctrlCheck;
    private System.Windows.Forms.Label modifiersLabel;
    private System.Windows.Forms.CheckBox shiftCheck;
    private System.Windows.Forms.Label shortcutLabel;
    private System.Windows.Forms.TextBox shortcutBox;
    private System.Windows.Forms.CheckBox closeOnReleaseCheck;
    private System.Windows.Forms.CheckBox shadowCheck;
    private System.Windows.Forms.Label colorLabel;
    private System.Windows.Forms.ComboBox colorCombo;
    private System.Windows.Forms.Button topMostButton;
    private System.Windows.Forms.ImageList topMostImages;
}
