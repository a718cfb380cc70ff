/*
 * Shows a tree of tiles in a picture box and lets the user walk, rearrange and edit it. Each tile
 * has up to four child slots, placed 52 pixels above, left of, below or right of it. LoadDocument
 * builds a LaunchTile tree that mirrors the controller's TileNode tree, filling empty slots with
 * icon-less placeholder tiles, and keeps two lists: every tile, and the tiles drawn around the
 * current selection. Clicks, arrow keys and the corner icon all go through MoveSelectionTo, which
 * decides which tiles fade in, dim or fade out and sets a pan velocity; the draw timer then calls
 * DrawFunction, which pans _worldCentre for ten ticks, steps the fades and repaints. Dragging a
 * tile onto another swaps them, and dragging it onto a placeholder moves the branch there. Dropped
 * files, the context menu and deletion work through the OptionsForm, so LoadDocument and
 * SetOptionsForm must run before the user acts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// A tile's Left and Top are world coordinates with the root at (0, 0). Each tile is drawn and
/// hit-tested at _worldCentre plus that position, and every hit test treats it as a 46 by 46 pixel
/// square that excludes its edges.
/// </summary>
public sealed class TreeEditor : PictureBox
{
	/// <summary>
	/// Set once a press on a tile has moved more than 16 pixels from the press point, and cleared
	/// on release; while set, the dragged tile follows the pointer.
	/// </summary>
	bool _isDrag;
	/// <summary>
	/// When true, OnPaint draws _allNodesList instead of _drawnNodesList and each tick steps the
	/// fade of every tile; DrawFunction clears it once all fades report done and no drag is
	/// running.
	/// </summary>
	bool drawWholeTree;
	/// <summary>
	/// Set by MoveSelectionTo and cleared on release; OnMouseMove takes the drag path only when
	/// this and mouseIsDown are both set.
	/// </summary>
	bool _dragArmed;
	/// <summary>
	/// _worldCentre at the moment a drag started, so a release with no drop target can pan back to
	/// it.
	/// </summary>
	Point _worldCenterBeforeMove;
	/// <summary>
	/// Per-tick pan added to _worldCentre for ten ticks; callers add a tenth of the distance to
	/// travel, so pans requested by several calls add up.
	/// </summary>
	Point _drawVelocity;
	/// <summary>
	/// World-space bounding box of all tiles, built by ResetTreeExtensions and used to stop edge
	/// scrolling once the tree's far side is on screen.
	/// </summary>
	int _extendsLeft;
	int _extendsTop;
	int _extendsRight;
	int _extendsBottom;
	/// <summary>
	/// Set when a left press lands on a visible tile that has an icon; further presses are ignored
	/// until release.
	/// </summary>
	bool mouseIsDown;
	LaunchTile _selectedOne;
	LaunchTile _rightClickedTile;
	/// <summary>
	/// Ticks taken by the current pan, counting from 0 to 10.
	/// </summary>
	int _drawProgress;
	LaunchTile _root;
	/// <summary>
	/// Last tile with an icon that the dragged tile hovered over; its placeholder children are
	/// faded out again when another target is hovered.
	/// </summary>
	LaunchTile _hoveredTarget;
	TileController _controller;
	ContextMenuStrip _rightClickMenu;
	IContainer components;
	OptionsForm _optionsForm;
	
	/// <summary>
	/// Tiles drawn and hit-tested in normal mode, built around the selection by LoadDocument,
	/// SelectPath, MoveSelectionTo and OnMouseUp; OnPaint draws from the last entry to the first,
	/// so the first entry is painted on top.
	/// </summary>
	List<LaunchTile> _drawnNodesList = new List<LaunchTile>();
	/// <summary>
	/// Every tile including placeholders, normally in depth-first order from the root; during a
	/// drag it is re-sorted with the dragged tile moved to the front so it is painted over the
	/// rest.
	/// </summary>
	List<LaunchTile> _allNodesList = new List<LaunchTile>();
	MultimediaTimer _drawTimer = new MultimediaTimer();
	/// <summary>
	/// Offset from world to client coordinates. SelectPath sets it to 104 minus the selection's
	/// position, so the selected tile's top-left lands at client point (104, 104); the initial
	/// value does the same for the root at (0, 0).
	/// </summary>
	Point _worldCentre = new Point(104, 104);
	/// <summary>
	/// World position of the tile the view is panning to; the distance from it to the next target
	/// gives the pan velocity.
	/// </summary>
	Point _visibleCentre = new Point(0, 0);
	/// <summary>
	/// World position of the tile selected when the press arrived, minus the press point. While
	/// dragging, the tile is placed at pointer plus this offset, so it moves by exactly the
	/// pointer's travel; edge scrolling adjusts it.
	/// </summary>
	Point _manualDragOffset = new Point(0, 0);
	/// <summary>
	/// Edge scrolling done during the current drag, in pixels; reset on each press.
	/// </summary>
	Size _edgeScroll = new Size(0, 0);
	
	public TreeEditor()
	{
		InitializeComponent();
		
		AllowDrop = true;
		
		// Each tick runs DrawFunction; a pan lasts ten ticks after DrawPosition starts the timer.
		_drawTimer.SetInterval(16);
		_drawTimer.SetSyncTarget(this);
		_drawTimer.AddElapsedHandler(new EventHandler(DrawFunction));
	}
	
	#region ContextMenu
	
	ToolStripMenuItem _editMenuItem;
	ToolStripMenuItem _iconMenuItem;
	ToolStripSeparator _toolStripSeparator1;
	ToolStripMenuItem _deleteMenuItem;
	ItemActionHandler _nodeSelectedHandler;
	ToolStripSeparator _toolStripSeparator3;
	ToolStripMenuItem _showInFolderMenuItem;
	ToolStripMenuItem _homeMenuItem;
	ToolStripSeparator _toolStripSeparator2;
	
	#endregion
	
	/// <summary>
	/// Press point used when the selection moves without a mouse press, as from keys, the corner
	/// icon or a drop.
	/// </summary>
	static Point arrowOffset = new Point(10,10);
	public void SetOptionsForm(OptionsForm form)
	{
		_optionsForm = form;
	}
	public OptionsForm GetOptionsForm()
	{
		return _optionsForm;
	}
	
	public void SetNodeSelectedHandler(ItemActionHandler handler)
	{
		_nodeSelectedHandler = handler;
	}
	public void ClearNodeSelectedHandler(ItemActionHandler handler)
	{
		_nodeSelectedHandler = null;
	}
	
	/// <summary>
	/// Starts a new ten-tick pan from the current _drawVelocity; calling it while a pan runs
	/// restarts the tick count, so the velocity is applied for ten more ticks.
	/// </summary>
	void DrawPosition()
	{
		_drawProgress = 0;
		_drawTimer.Start();
	}
	
	/// <summary>
	/// For ten ticks, moves _worldCentre by _drawVelocity; the eleventh tick stops the timer.
	/// Example: a target 104 pixels to the left gives 10 per tick by integer division, so the view
	/// moves 100 pixels.
	/// </summary>
	void DrawFunction(object o, EventArgs e)
	{
		if (_drawProgress < 10)
		{
			_drawProgress++;
			_worldCentre.Offset(_drawVelocity);
		}
		else
		{
			// While drag-mode drawing is on, the velocity is kept after the 10 ticks, so
			// SwapPositions and SwapWithEmptySlot can add their own pan to it.
			if (!drawWholeTree)
			{
				_drawVelocity = new Point(0,0);
				_drawProgress = 0;
			}
			_drawTimer.Stop();
		}
		
		// Fades advance one step per tick only while the timer runs; whole-tree mode ends on the
		// first tick where every StepFade returns true and no drag is in progress.
		if (drawWholeTree)
		{
			bool drawnCompletely = true;
			foreach (LaunchTile node in _allNodesList)
			{
				// &= does not short-circuit, so StepFade is still called on every tile after one
				// reports unfinished.
				drawnCompletely &= node.StepFade();
			}
			if (drawnCompletely && !_isDrag)
			{
				drawWholeTree = false;
			}
		}
		else
		{
			foreach (LaunchTile node in _drawnNodesList)
			{
				node.StepFade();
			}
		}
		
		Invalidate();
	}
	
	public void UpdateSelectedItem(string name, string iconPath)
	{
		_selectedOne.Node.DisplayName = name;
		_selectedOne.Node.IconPath = iconPath;
		_selectedOne.LoadIcon(iconPath);
		Invalidate();
	}
	public TileNode GetSelectedItem()
	{
		return _selectedOne.Node;
	}
	
	/// <summary>
	/// The root tile sits at world (0, 0), shows the controller's root form surface image and is
	/// given Kind Fixed; LoadTree then adds every other tile to _allNodesList after it.
	/// </summary>
	public void LoadDocument(TileController controller, bool selectIt)
	{
		_controller = controller;
		_root = new LaunchTile(0, 0, 4);
		_root.Icon = controller.RootNode.Form.Surface.GetImage();
		_root.Kind = NodeKind.Fixed;
		_drawnNodesList.Clear();
		_allNodesList.Clear();
		_root.Node = controller.RootNode;
		_allNodesList.Add(_root);
		
		LoadTree(controller.RootNode, _root);
		
		// When selectIt is false, _selectedOne keeps whatever tile it held before.
		if (selectIt)
		{
			_selectedOne = _root;
		}
		// The drawn list starts with the root and its filled slots, placeholders included.
		_drawnNodesList.Add(_root);
		foreach (LaunchTile node in _root.Children)
		{
			if (node != null)
			{
				_drawnNodesList.Add(node);
			}
		}
		
	}
	
	/// <summary>
	/// path lists slot indices from the root. Every tile except the last parent is
	/// dimmed. If the path ends on an empty slot, the root is selected instead.
	/// </summary>
	public void SelectPath(List<int> path)
	{
		// Previously drawn tiles go back to full opacity before the new path dims its own.
		foreach(LaunchTile node in _drawnNodesList)
		{
			node.SetOpaque();
		}
		_drawnNodesList.Clear();
		
		LaunchTile tile = _root;
		
		int depth = 0;
		// Every entry but the last must lead to an existing tile, because the next step calls
		// SetDimmed on it and reads its Children. Example: path [3, 0] dims the root, adds it and
		// its right child, then selects that child's top child.
		foreach(int direction in path)
		{
			if (depth < path.Count - 1)
			{
				tile.SetDimmed();
			}
			_drawnNodesList.Add(tile);
			tile = tile.Children[direction];
			depth++;
		}
		
		// tile is null only when the last slot is empty; the root is then selected without being
		// added again. An empty path leaves tile at the root and selects it through the else
		// branch.
		if (tile == null)
		{
			_selectedOne = _root;
		}
		else
		{
			_selectedOne = tile;
			_drawnNodesList.Add(tile);
		}
		
		foreach (LaunchTile node in _selectedOne.Children)
		{
			if (node != null)
			{
				_drawnNodesList.Add(node);
			}
		}
		// Jumps without animation so the selection's top-left sits at client (104, 104), then
		// repaints at once with Refresh.
		_worldCentre = new Point(104 - _selectedOne.Left, 104 - _selectedOne.Top);
		_visibleCentre = new Point(_selectedOne.Left, _selectedOne.Top);
		this.Refresh();
	}
	
	/// <summary>
	/// Rebuilds the full list in depth-first order after tiles were added, moved or removed.
	/// </summary>
	void RebuildAllNodesList()
	{
		_allNodesList.Clear();
		AddToAllNodesList(_root);
	}
	
	/// <summary>
	/// Creates a tile for each entry of definition's Children under parent: real nodes are placed
	/// by their own Direction, null entries by their index, and recursion follows real nodes only.
	/// Slots 0 to 3 are treated as Top, Left, Bottom and Right, 52 pixels from the parent.
	/// </summary>
	void LoadTree(TileNode definition, LaunchTile parent)
	{
		Corner theType = Corner.None;
		// theType is the corner OptionsStore.corners gives for this node's direction; an empty
		// slot on that corner gets no placeholder.
		if (definition.Direction != Corner.Center && definition.Direction != Corner.None)
		{
			theType = OptionsStore.corners[(int)definition.Direction];
		}
		int slot = 0;
		int position = 0;
		foreach (TileNode node in definition.Children)
		{
			LaunchTile thisNode = null;
			// A null child becomes a placeholder tile with no Node, unless its slot is theType's
			// corner or the parent's parent already sits at that position. For the root, whose
			// Parent is null, 104 is compared instead, which never equals a neighbour position of
			// (0, 0).
			if (node == null)
			{
				switch (position)
				{
				case 0:
					if (theType == Corner.Top)
					{
						break;
					}
					
					int parY = parent.Parent != null ? parent.Parent.Top : 104;
					if (parY != parent.Top - 52)
					{
						thisNode = new LaunchTile(parent.Left, parent.Top - 52, 0);
					}
					slot = 0;
					break;
					
				case 1:
					if (theType == Corner.Left)
					{
						break;
					}
					
					int parX = parent.Parent != null ? parent.Parent.Left : 104;
					if (parX != parent.Left - 52)
					{
						thisNode = new LaunchTile(parent.Left - 52, parent.Top, 1);
					}
					slot = 1;
					break;
					
				case 2:
					if (theType == Corner.Bottom)
					{
						break;
					}
					
					int parY2 = parent.Parent != null ? parent.Parent.Top : 104;
					if (parY2 != parent.Top + 52)
					{
						thisNode = new LaunchTile(parent.Left, parent.Top + 46 + 6, 2);
					}
					slot = 2;
					break;
					
				case 3:
					if (theType == Corner.Right)
					{
						break;
					}
					
					int parX2 = parent.Parent != null ? parent.Parent.Left : 104;
					if (parX2 != parent.Left + 52)
					{
						thisNode = new LaunchTile(parent.Left + 46 + 6, parent.Top, 3);
					}
					slot = 3;
					break;
				}
			}
			else
			{
				// A child whose Direction is not one of the four sides matches no case, gets no
				// tile and is skipped with its subtree.
				switch (node.Direction)
				{
				case Corner.Top:
					thisNode = new LaunchTile(parent.Left, parent.Top - 52, 0);
					slot = 0;
					break;
				case Corner.Left:
					thisNode = new LaunchTile(parent.Left - 52, parent.Top, 1);
					slot = 1;
					break;
				case Corner.Bottom:
					thisNode = new LaunchTile(parent.Left, parent.Top + 46 + 6, 2);
					slot = 2;
					break;
				case Corner.Right:
					thisNode = new LaunchTile(parent.Left + 46 + 6, parent.Top, 3);
					slot = 3;
					break;
				}
			}
			position++;
			if (thisNode != null)
			{
				if (node != null)
				{
					thisNode.Node = node;
					// The file icon for IconPath is turned into a bitmap for the tile, and the
					// Icon itself is disposed by the using block.
					using (Icon fileIcon = FileIconHelper.GetFileIcon(node.IconPath))
					{
						thisNode.Icon = fileIcon.ToBitmap();
					}
					thisNode.Node.IconPath = node.IconPath;
					thisNode.Node.DisplayName = node.DisplayName;
				}
				thisNode.Parent = parent;
				// The tile is stored in the parent's slot for its side and added to the full list
				// before its own children, giving depth-first order.
				parent.Children[slot] = thisNode;
				_allNodesList.Add(thisNode);
				if (node != null)
				{
					LoadTree(node, thisNode);
				}
			}
		}
	}
	
	/// <summary>
	/// Adds sub and then each filled slot's subtree, placeholders included.
	/// </summary>
	void AddToAllNodesList(LaunchTile sub)
	{
		_allNodesList.Add(sub);
		foreach (LaunchTile node in sub.Children)
		{
			if (node != null)
			{
				AddToAllNodesList(node);
			}
		}
	}
	
	protected override void OnPaint(PaintEventArgs e)
	{
		Graphics currentGraphic = e.Graphics;
		
		// Draws a fixed gray frame and background, then the tiles, then the 16 by 16 corner icon
		// that OnMouseDown treats as the go-to-root button.
		currentGraphic.DrawRectangle(Pens.Gray,0,0,267,267);
		currentGraphic.DrawImage(ImageResources.GetBitmap26(), 1,1, 266,266);
		
		currentGraphic.SmoothingMode = SmoothingMode.AntiAlias;
		if (drawWholeTree)
		{
			// Drawn from last to first, so entries near the start of the list are painted over
			// later ones.
			for (int i = _allNodesList.Count - 1 ; i >= 0 ; i--)
			{
				_allNodesList[i].Draw(currentGraphic, _worldCentre.X, _worldCentre.Y);
			}
		}
		else
		{
			for (int i = _drawnNodesList.Count - 1 ; i >= 0 ; i--)
			{
				_drawnNodesList[i].Draw(currentGraphic, _worldCentre.X, _worldCentre.Y);
			}
		}
		
		
		currentGraphic.DrawImage(ImageResources.GetBitmap25(), (this.Width - 18), 2, 16,16);
	}
	
	protected override void OnDragEnter(DragEventArgs drgevent)
	{
		// Only file drops are accepted, as copies.
		if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
		{
			drgevent.Effect = DragDropEffects.Copy;
			return;
		}
		drgevent.Effect = DragDropEffects.None;
	}
	
	protected override void OnDragDrop(DragEventArgs drgevent)
	{
		// DragEventArgs gives screen coordinates; they are turned into client and then world
		// coordinates before each drawn tile is asked to take the drop.
		Point mousePosition = PointToClient(new Point(drgevent.X, drgevent.Y));
		mousePosition.Offset(-_worldCentre.X, -_worldCentre.Y);
		
		foreach (LaunchTile node in _drawnNodesList)
		{
			// The first tile whose TryDrop returns true takes the drop; its subtree may have
			// changed, so the full list is rebuilt before the selection moves to it and the
			// options form shows its node.
			if (node.TryDrop(drgevent, mousePosition))
			{
				RebuildAllNodesList();
				MoveSelectionTo(node);
				_optionsForm.AssignNodeData(node.Node);
				break;
			}
		}
	}
	
	void MoveSelectionTo(LaunchTile node)
	{
		MoveSelectionTo(node, arrowOffset);
	}
	
	/// <summary>
	/// Moves the selection to node with an animated pan; pressPoint is the client point of the
	/// press that led here.
	/// </summary>
	void MoveSelectionTo(LaunchTile node, Point pressPoint)
	{
		// A null node, such as the root's Parent reached from the arrow keys, and placeholder
		// tiles without an icon are ignored.
		if (node == null || node.Icon == null)
		{
			return;
		}
		
		// The press state is recorded even when the selection does not change below, so a press on
		// the already selected tile can still start a drag.
		_dragArmed = true;
		
		_pressPoint = pressPoint;
		_edgeScroll.Width = 0;
		_edgeScroll.Height = 0;
		
		_manualDragOffset = new Point(_selectedOne.Left - pressPoint.X, _selectedOne.Top - pressPoint.Y);
		
		// Nothing else changes when node is already the pan target, already selected, or hidden.
		if (node.Left == _visibleCentre.X && node.Top == _visibleCentre.Y)
		{
			return;
		}
		if (_selectedOne == node)
		{
			return;
		}
		if (!node.IsVisible())
		{
			return;
		}
		// The handler hears of the change before any tile state is altered.
		if (_nodeSelectedHandler != null)
		{
			_nodeSelectedHandler(node);
		}
		
		_drawnNodesList.Clear();
		
		// First checks whether the old selection is an ancestor of node, meaning the move goes
		// down the tree; rootDepthToSelectedNode counts the levels walked.
		LaunchTile currentNode = node.Parent;
		_selectedOne.SaveAnchor();
		
		bool goesFromRootToSelected = false;
		int rootDepthToSelectedNode = 0;
		
		while (currentNode != null)
		{
			if (currentNode == _selectedOne)
			{
				goesFromRootToSelected = true;
				break;
			}
			rootDepthToSelectedNode++;
			currentNode = currentNode.Parent;
		}
		
		if (!goesFromRootToSelected)
		{
			// check if selected is on the route to root.
			currentNode = _selectedOne.Parent;
			rootDepthToSelectedNode = 0;
			while (currentNode != null)
			{
				if (currentNode == node)
				{
					break;
				}
				rootDepthToSelectedNode++;
				currentNode = currentNode.Parent;
			}
			// flip the ends around if so.
			currentNode = _selectedOne;
		}
		else
		{
			currentNode = node;
		}
		
		// Walks up from the lower end of the move to the root, adding each tile to the drawn list.
		// Going down, every ancestor of node is dimmed. Going up, the tiles between fade out
		// except the one just below node, which dims. Example: old selection three levels below
		// the root and node the root gives a count of 2, so the old parent fades out and the
		// root's child on that path dims.
		int currentDepth = 0;
		while (currentNode != null)
		{
			if (goesFromRootToSelected)
			{
				if (currentDepth > 0)
				{
					currentNode.StartDim();
				}
			}
			else if (currentDepth > 0)
			{
				if (currentDepth == rootDepthToSelectedNode)
				{
					currentNode.StartDim();
				}
				else if (currentDepth < rootDepthToSelectedNode)
				{
					currentNode.StartFadeOut();
				}
			}
			
			
			_drawnNodesList.Add(currentNode);
			
			currentNode = currentNode.Parent;
			
			currentDepth++;
		}
		
		// When the count is above zero, meaning node is not a direct parent or child of the old
		// selection, the old selection fades out, replacing any dim set above.
		if (rootDepthToSelectedNode > 0)
		{
			_selectedOne.StartFadeOut();
		}
		
		foreach (LaunchTile subnode in _selectedOne.Children)
		{
			if (subnode != null && subnode != node)
			{
				_drawnNodesList.Add(subnode);
				subnode.StartFadeOut();
			}
		}
		
		foreach (LaunchTile subnode in node.Children)
		{
			if (subnode != null && subnode != _selectedOne)
			{
				_drawnNodesList.Add(subnode);
				if (subnode.IsFadeDone())
				{
					subnode.HideImmediately();
				}
				else
				{
					subnode.StartFadeIn();
				}
				
			}
		}
		
		if (node.Parent != null)
		{
			node.Parent.StartFadeIn();
		}
		node.StartFadeIn();
		
		// Sorted by display state, lowest first; with OnPaint's reverse order, the lowest states
		// are painted last, on top.
		_drawnNodesList.Sort(
			delegate(LaunchTile a, LaunchTile b)
			{
				return a.GetDisplayState() - b.GetDisplayState();
			});
		
		_selectedOne = node;
		// Adds a tenth of the gap between old and new target, integer-divided, so a 52-pixel step
		// gives 5 pixels per tick and 50 in all.
		_drawVelocity.X += (_visibleCentre.X - node.Left) / 10;
		_drawVelocity.Y += (_visibleCentre.Y - node.Top) / 10;
		_visibleCentre.X = node.Left;
		_visibleCentre.Y = node.Top;
		DrawPosition();
	}
	
	Point _pressPoint = new Point(0, 0);
	
	protected override void OnMouseDown(MouseEventArgs e)
	{
		// Takes focus so arrow and other keys reach OnKeyDown.
		this.Focus();
		
		if (e.Button == MouseButtons.Right)
		{
			PopUpRightClickedContextMenu(e.Location);
			return;
		}
		
		// Hit region of the icon OnPaint draws at the top-right corner, inclusive on all sides.
		if (this.Width - 18 <= e.X && e.X <= this.Width - 2 && 2 <= e.Y && e.Y <= 18)
		{
			MoveSelectionTo(_root);
			return;
		}
		
		// A second press during a held press or while a pan animates is ignored.
		if (mouseIsDown)
		{
			return;
		}
		
		if (_drawTimer.IsRunning())
		{
			return;
		}
		
		int x, y;
		// The first drawn tile whose square contains the point wins; placeholders and hidden tiles
		// are passed over.
		foreach (LaunchTile node in _drawnNodesList)
		{
			x = _worldCentre.X + node.Left;
			y = _worldCentre.Y + node.Top;
			if (x < e.X && e.X < x + 46 && y < e.Y && e.Y < y + 46)
			{
				if (node.Icon != null && node.IsVisible())
				{
					MoveSelectionTo(node, e.Location);
					mouseIsDown = true;
					break;
				}
			}
		}
		
		Invalidate();
	}
	
	protected override void OnKeyDown(KeyEventArgs e)
	{
		if (_drawTimer.IsRunning())
		{
			return;
		}
		LaunchTile nextNode;
		switch (e.KeyCode)
		{
		case Keys.Left:
			// Slot 1 is the left neighbour; an empty slot moves to the parent instead, whichever
			// side it lies on. A placeholder is not null, so it is chosen, and MoveSelectionTo
			// then ignores it and the selection stays put.
			if (_selectedOne.Children[1] != null)
			{
				nextNode = _selectedOne.Children[1];
				MoveSelectionTo(nextNode);
			}
			else
			{
				MoveSelectionTo(_selectedOne.Parent);
			}
			break;
		case Keys.Up:
			if (_selectedOne.Children[0] != null)
			{
				nextNode = _selectedOne.Children[0];
				MoveSelectionTo(nextNode);
			}
			else
			{
				MoveSelectionTo(_selectedOne.Parent);
			}
			break;
		case Keys.Right:
			if (_selectedOne.Children[3] != null)
			{
				nextNode = _selectedOne.Children[3];
				MoveSelectionTo(nextNode);
			}
			else
			{
				MoveSelectionTo(_selectedOne.Parent);
			}
			break;
		case Keys.Down:
			if (_selectedOne.Children[2] != null)
			{
				nextNode = _selectedOne.Children[2];
				MoveSelectionTo(nextNode);
			}
			else
			{
				MoveSelectionTo(_selectedOne.Parent);
			}
			break;
		case Keys.Delete:
			// The root cannot be deleted from the keyboard.
			if (_selectedOne == _root)
			{
				break;
			}
			DeleteNodeAndTree(_selectedOne);
			break;
		case Keys.H:
			MoveSelectionTo(_root);
			break;
		}
	}
	
	
	/// <summary>
	/// The arrow keys walk the map, so they come to OnKeyDown instead of moving the focus.
	/// </summary>
	protected override bool IsInputKey(Keys keyData)
	{
		switch (keyData)
		{
		case Keys.Left:
		case Keys.Up:
		case Keys.Right:
		case Keys.Down:
			return true;
		}
		return base.IsInputKey(keyData);
	}
	
	/// <summary>
	/// Ascending comparison on GetDisplayState, used by the sorts in the drag code.
	/// </summary>
	int CompareDisplayState(LaunchTile one, LaunchTile two)
	{
		return one.GetDisplayState() - two.GetDisplayState();
	}
	int CompareDisplayStateReversed(LaunchTile one, LaunchTile two)
	{
		return two.GetDisplayState() - one.GetDisplayState();
	}
	
	protected override void OnMouseMove(MouseEventArgs e)
	{
		// Without a drag, only hover highlighting changes. The tile under the pointer counts as a
		// change even when already highlighted, and the scan stops after the second change, so at
		// most one tile is lit and one cleared per move.
		if (!mouseIsDown || !_dragArmed)
		{
			bool isThereNewMouseOver = false;
			foreach (LaunchTile node in _drawnNodesList)
			{
				if (!node.IsVisible())
				{
					continue;
				}
				int x = _worldCentre.X + node.Left;
				int y = _worldCentre.Y + node.Top;
				if (x < e.X && e.X < x + 46 && y < e.Y && e.Y < y + 46)
				{
					node.IsHighlighted = true;
					if (isThereNewMouseOver)
					{
						Invalidate();
						break;
					}
					isThereNewMouseOver = true;
				}
				else if (node.IsHighlighted)
				{
					node.IsHighlighted = false;
					if (isThereNewMouseOver)
					{
						Invalidate();
						break;
					}
					isThereNewMouseOver = true;
				}
			}
			if (isThereNewMouseOver)
			{
				Invalidate();
			}
			return;
		}
		// A move that arrives while a pan animates, before a drag has begun, cancels the press.
		if (_drawTimer.IsRunning() && !_isDrag)
		{
			mouseIsDown = false;
			return;
		}
		
		// Near an edge, within 10 pixels, the view scrolls 10 pixels toward the tree's extents.
		// _manualDragOffset and _edgeScroll are moved by the same amount, so the dragged tile
		// stays under the pointer and the later pan can undo the scroll.
		if (e.X < 10 && -_worldCentre.X > _extendsLeft)
		{
			_worldCentre.X += 10;
			_manualDragOffset.X -= 10;
			_edgeScroll.Width += 10;
		}
		else if (e.X > Width - 10 && Width - _worldCentre.X - 10 < _extendsRight)
		{
			_worldCentre.X -= 10;
			_manualDragOffset.X += 10;
			_edgeScroll.Width -= 10;
		}
		
		// Each edge check compares the tree's extent with the control: for the top, _worldCentre.Y
		// + _extendsTop < 0 means the topmost tile is above the control; for the bottom, the
		// lowest tile's edge lies beyond Height - 10.
		if (e.Y < 10 && -_worldCentre.Y > _extendsTop)
		{
			_worldCentre.Y += 10;
			_manualDragOffset.Y -= 10;
			_edgeScroll.Height += 10;
		}
		else if (e.Y > Height - 10 && Height - _worldCentre.Y - 10 < _extendsBottom)
		{
			_worldCentre.Y -= 10;
			_manualDragOffset.Y += 10;
			_edgeScroll.Height -= 10;
		}
		
		int dragX = e.X - _pressPoint.X;
		int dragY = e.Y - _pressPoint.Y;
		
		// A move of more than 16 pixels from the press, since 256 is 16 squared, turns the press
		// into a drag; this block runs once, when the drag starts.
		if (!_isDrag && dragX * dragX + dragY * dragY > 256)
		{
			// The root cannot be dragged.
			if (_selectedOne == _root)
			{
				return;
			}
			
			foreach (LaunchTile node in _allNodesList)
			{
				// Every tile other than the dragged one, its parent and its children is shown as a
				// drop target: tiles with icons fade in, placeholders become transparent, and the
				// dragged tile's own placeholders fade out.
				if (node != _selectedOne.Parent && node.Parent != _selectedOne &&
				    node != _selectedOne)
				{
					if (node.Icon != null)
					{
						node.StartFadeIn();
					}
					else
					{
						node.SetTransparent();
					}
				}
			}
			foreach (LaunchTile node in _selectedOne.Children)
			{
				if (node != null && node.Icon == null)
				{
					node.StartFadeOut();
				}
			}
			_worldCenterBeforeMove = _worldCentre;
			_isDrag = true;
			// Sorting by display state and then moving the dragged tile to index 0 makes
			// whole-tree painting draw it last, above every other tile.
			_allNodesList.Sort(CompareDisplayState);
			_allNodesList.Remove(_selectedOne);
			_allNodesList.Insert(0, _selectedOne);
			// Extents are refreshed so edge scrolling sees the current tree.
			ResetTreeExtensions();
			DrawPosition();
		}
		
		if (_isDrag || dragX * dragX + dragY * dragY > 256)
		{
			_isDrag = true;
			drawWholeTree = true;
			
			_selectedOne.Left = e.X + _manualDragOffset.X;
			_selectedOne.Top = e.Y + _manualDragOffset.Y;
			
			int x = 0;
			int y = 0;
			
			foreach (LaunchTile node in _allNodesList)
			{
				x = _worldCentre.X + node.Left;
				y = _worldCentre.Y + node.Top;
				if (x < e.X && e.X < x + 46 && y < e.Y && e.Y < y + 46
				    && node != _selectedOne  && node.Parent != _selectedOne)
				{
					// Descendants of the dragged tile are skipped by walking up from the hovered
					// tile's parent; direct children were already excluded above.
					LaunchTile ancestor = node.Parent;
					bool isChild = false;
					while (ancestor != null)
					{
						if (ancestor == _selectedOne)
						{
							isChild = true;
							break;
						}
						ancestor = ancestor.Parent;
					}
					
					if (!isChild)
					{
						if (node.Icon != null)
						{
							if (_hoveredTarget != null)
							{
								foreach (LaunchTile sub in _hoveredTarget.Children)
								{
									if (sub != null && sub.Icon == null)
									{
										sub.StartFadeOut();
									}
								}
							}
							// Makes our guys borders glow.
							_hoveredTarget = node;
							foreach (LaunchTile sub in node.Children)
							{
								if (sub != null)
								{
									sub.StartFadeIn();
								}
							}
							DrawPosition();
							break;
						}
						// A visible placeholder under the pointer only keeps the animation
						// running; it is not remembered as a target.
						if (node.IsVisible())
						{
							DrawPosition();
							break;
						}
					}
				}
			}
			// While the timer runs each tick repaints, so a direct Invalidate is needed only when
			// it is stopped.
			if (!_drawTimer.IsRunning())
			{
				this.Invalidate();
			}
		}
	}
	
	protected override void OnMouseUp(MouseEventArgs e)
	{
		// The press ends here whether or not it became a drag; a plain click already moved the
		// selection in OnMouseDown.
		mouseIsDown = false;
		_dragArmed = false;
		
		if (!_isDrag)
		{
			return;
		}
		_isDrag = false;
		bool hasNewLocation = false;
		
		foreach (LaunchTile node in _allNodesList)
		{
			// The root and the dragged tile are never drop targets; the first hit in list order
			// decides.
			if (node == _selectedOne || node == _root)
			{
				continue;
			}
			int x = _worldCentre.X + node.Left;
			int y = _worldCentre.Y + node.Top;
			if (x < e.X && e.X < x + 46 && y < e.Y && e.Y < y + 46)
			{
				LaunchTile ancestor = node.Parent;
				bool isChild = false;
				while (ancestor != null)
				{
					if (ancestor.Parent == _selectedOne)
					{
						isChild = true;
						break;
					}
					ancestor = ancestor.Parent;
				}
				if (!isChild && node != _selectedOne.Parent || node.Icon != null)
				{
					// A tile with an icon is swapped with the dragged one; a placeholder is used
					// only once it is visible and its fade is done.
					if (node.Icon != null)
					{
						SwapPositions(node, _selectedOne);
						hasNewLocation = true;
						break;
					}
					if (node.IsVisible() && node.IsFadeDone())
					{
						SwapWithEmptySlot(node, _selectedOne);
						hasNewLocation = true;
						break;
					}
				}
			}
		}
		
		// With no target, the tile returns to its anchor and the pan undoes the edge scrolling,
		// measured against the view saved at drag start.
		if (!hasNewLocation)
		{
			_selectedOne.RestoreAnchor();
			_drawVelocity.X += (_worldCenterBeforeMove.X - _worldCentre.X) / 10;
			_drawVelocity.Y += (_worldCenterBeforeMove.Y - _worldCentre.Y) / 10;
		}
		else
		{
			// With a new location, the drawn list is rebuilt below from the selection, its
			// ancestors and its children.
			_drawnNodesList.Clear();
		}
		
		// Everything except the selection, its parent and its children fades out.
		foreach (LaunchTile node in _allNodesList)
		{
			if (node.Parent != _selectedOne && node != _selectedOne && node != _selectedOne.Parent)
			{
				node.StartFadeOut();
			}
		}
		
		// Walks the ancestors: the parent fades in and higher ones dim. The loop stops at the
		// root, whose Parent is null, so the root is handled after it by the same rule.
		LaunchTile currentNode = _selectedOne.Parent;
		
		if (currentNode != null)
		{
			while (currentNode.Parent != null)
			{
				if (hasNewLocation)
				{
					_drawnNodesList.Add(currentNode);
				}
				if (_selectedOne.Parent == currentNode)
				{
					currentNode.StartFadeIn();
				}
				else
				{
					currentNode.StartDim();
				}
				currentNode = currentNode.Parent;
			}
			if (hasNewLocation)
			{
				_drawnNodesList.Add(currentNode);
			}
			
			if (_selectedOne.Parent == currentNode)
			{
				currentNode.StartFadeIn();
			}
			else
			{
				currentNode.StartDim();
			}
		}
		foreach (LaunchTile node in _selectedOne.Children)
		{
			if (node != null)
			{
				if (hasNewLocation)
				{
					_drawnNodesList.Add(node);
				}
				node.StartFadeIn();
			}
		}
		if (hasNewLocation)
		{
			_drawnNodesList.Add(_selectedOne);
		}
		
		_drawnNodesList.Sort(CompareDisplayState);
		
		DrawPosition();
	}
	
	/// <summary>
	/// Swaps the dragged tile theirs with the target ours through SwapWith, puts theirs at the
	/// AnchorPoint it had before SwapWith, saves both anchors and pans to ours, which becomes the
	/// selection.
	/// </summary>
	void SwapPositions(LaunchTile ours, LaunchTile theirs)
	{
		int ourNewTreeXLocation = theirs.AnchorPoint.X;
		int ourNewTreeYLocation = theirs.AnchorPoint.Y;
		
		ours.SwapWith(theirs);
		
		theirs.Left = ourNewTreeXLocation;
		theirs.Top = ourNewTreeYLocation;
		
		ours.SaveAnchor();
		theirs.SaveAnchor();
		// _edgeScroll holds the edge scrolling done during the drag. It is taken away here so
		// the pan lands on the new tile and does not count the scroll twice.
		_drawVelocity.X += (_visibleCentre.X - ours.Left - _edgeScroll.Width) / 10;
		_drawVelocity.Y += (_visibleCentre.Y - ours.Top - _edgeScroll.Height) / 10;
		_visibleCentre.X = ours.Left;
		_visibleCentre.Y = ours.Top;
		_selectedOne = ours;
		
		DrawPosition();
	}
	
	/// <summary>
	/// Moves the dragged tile theirs into the slot held by placeholder ours, and the placeholder
	/// into the dragged tile's old slot.
	/// </summary>
	void SwapWithEmptySlot(LaunchTile ours, LaunchTile theirs)
	{
		
		LaunchTile theirsOldParent = theirs.Parent;
		int theirsOldSlot = theirs.Slot;
		
		// Both the tile tree and the TileNode tree are relinked. theirs.Parent and Slot are read
		// before they are overwritten, and the old parent of theirs is kept in theirsOldParent.
		ours.Parent.Children[ours.Slot] = theirs;
		// If the placeholder carries a Node, that node goes into theirs' old parent node at
		// theirs' slot and takes the matching Direction.
		if (ours.Node != null)
		{
			theirs.Parent.Node.Children[theirs.Slot] = ours.Node;
			ours.Node.Direction = (Corner)theirs.Slot;
			ours.Node.Parent = theirs.Parent.Node;
		}
		theirs.Node.Parent.Children[theirs.Slot] = ours.Node;
		ours.Parent.Node.Children[ours.Slot] = theirs.Node;
		theirs.Node.Direction = (Corner)ours.Slot;
		theirs.Node.Parent = ours.Parent.Node;
		theirs.Parent.Children[theirs.Slot] = ours;
		
		theirs.Parent = ours.Parent;
		theirs.Slot = ours.Slot;
		
		ours.Parent = theirsOldParent;
		ours.Slot = theirsOldSlot;
		
		// theirs takes the placeholder's position and ours the dragged tile's anchor.
		theirs.Left = ours.Left;
		theirs.Top = ours.Top;
		
		ours.Left = theirs.AnchorPoint.X;
		ours.Top = theirs.AnchorPoint.Y;
		
		// The offset is how far theirs moved; its subtree shifts by it and the placeholder's
		// subtree by its negative. Example: anchor (52, 0) and placeholder at (0, -52) give (-52,
		// -52).
		int xOurOffset = theirs.Left - ours.Left;
		int yOurOffset = theirs.Top - ours.Top;
		
		OffsetChildren(ours, -xOurOffset, -yOurOffset);
		OffsetChildren(theirs, xOurOffset, yOurOffset);
		
		// After the move, a branch may have a child sitting in the slot that faces back toward its
		// parent. MoveFacingChildToFreeSlot moves that child into a free slot and shifts its
		// subtree with it.
		MoveFacingChildToFreeSlot(ours);
		MoveFacingChildToFreeSlot(theirs);
		
		ResetTreeExtensions();
		
		_drawVelocity.X += (_visibleCentre.X - theirs.Left - _edgeScroll.Width) / 10;
		_drawVelocity.Y += (_visibleCentre.Y - theirs.Top - _edgeScroll.Height) / 10;
		_visibleCentre.X = theirs.Left;
		_visibleCentre.Y = theirs.Top;
		
		DrawPosition();
	}
	
	/// <summary>
	/// If root has a child in its facing slot, moves it to the lowest empty slot, places it 52
	/// pixels out on that side, shifts its subtree by the same delta and repeats for the moved
	/// child, whose own facing slot has changed.
	/// </summary>
	void MoveFacingChildToFreeSlot(LaunchTile root)
	{
		// OptionsStore.corners maps root's slot to the slot index that faces its parent.
		int i = (int)OptionsStore.corners[root.Slot];
		if (root.Children[i] == null)
		{
			return;
		}
		int j = 0;
		while (j < 4 && root.Children[j] == null)
		{
			j++;
		}
		if (j == 4)
		{
			return;
		}
		// j becomes the lowest empty slot index.
		j = 0;
		while (j < 4 && root.Children[j] != null)
		{
			j++;
		}
		if (j != i)
		{
			// The node tree is changed only when it holds a child at index i.
			if (root.Node.Children[i] != null)
			{
				root.Node.Children[j] = root.Node.Children[i];
				root.Node.Children[j].Direction = (Corner)j;
				root.Node.Children[i] = null;
			}
			
			int oldX = root.Children[i].Left;
			int oldY = root.Children[i].Top;
			
			root.Children[j] = root.Children[i];
			root.Children[j].Slot = j;
			root.Children[i] = null;
			
			switch ((Corner)j)
			{
			case Corner.Top:
				root.Children[j].Left = root.Left;
				root.Children[j].Top = root.Top - 46 - 6;
				break;
			case Corner.Left:
				root.Children[j].Left = root.Left - 46 - 6;
				root.Children[j].Top = root.Top;
				break;
			case Corner.Bottom:
				root.Children[j].Left = root.Left;
				root.Children[j].Top = root.Top + 46 + 6;
				break;
			case Corner.Right:
				root.Children[j].Left = root.Left + 46 + 6;
				root.Children[j].Top = root.Top;
				break;
			}
			root.Children[j].SaveAnchor();
			
			// oldX and oldY become old minus new position, so the subtree is shifted by new minus
			// old.
			oldX -= root.Children[j].Left;
			oldY -= root.Children[j].Top;
			
			OffsetChildren(root.Children[j], -oldX, -oldY);
			MoveFacingChildToFreeSlot(root.Children[j]);
		}
	}
	
	/// <summary>
	/// Moves every descendant of root, not root itself, by the offset and saves each new anchor.
	/// </summary>
	void OffsetChildren(LaunchTile root, int xOffset, int yOffset)
	{
		foreach(LaunchTile node in root.Children)
		{
			if (node != null)
			{
				node.Left += xOffset;
				node.Top += yOffset;
				node.SaveAnchor();
				OffsetChildren(node, xOffset, yOffset);
			}
		}
	}
	
	/// <summary>
	/// Used for figuring out how far out the view can be before it becomes empty
	/// </summary>
	void ResetTreeExtensions()
	{
		// Starts from the root's 46-pixel square.
		_extendsLeft = _root.Left;
		_extendsTop = _root.Top;
		_extendsRight = _root.Left + 46;
		_extendsBottom = _root.Top + 46;
		ResetPartOfTreeExtension(_root);
	}
	
	void ResetPartOfTreeExtension(LaunchTile root)
	{
		foreach(LaunchTile node in root.Children)
		{
			if (node != null)
			{
				// else if is enough: every tile is 46 wide, so a tile that moves the left edge
				// cannot also pass the right edge, which is at least 46 beyond the left one.
				if (node.Left < _extendsLeft)
				{
					_extendsLeft = node.Left;
				}
				else if (node.Left + 46 > _extendsRight)
				{
					_extendsRight = node.Left + 46;
				}
				if (node.Top < _extendsTop)
				{
					_extendsTop = node.Top;
				}
				else if (node.Top + 46 > _extendsBottom)
				{
					_extendsBottom = node.Top + 46;
				}
				ResetPartOfTreeExtension(node);
			}
		}
	}
	
	/// <summary>
	/// Finds the visible drawn tile under the point, enables menu items for it and keeps it in
	/// _rightClickedTile for the menu handlers; the first menu item is never disabled here.
	/// </summary>
	private void PopUpRightClickedContextMenu(Point where)
	{
		LaunchTile foundClickedNode = null;
		int x;
		int y;
		foreach (LaunchTile node in _drawnNodesList)
		{
			x = _worldCentre.X + node.Left;
			y = _worldCentre.Y + node.Top;
			if (node.IsVisible() && x < where.X && where.X < x + 46 && y < where.Y && where.Y < y + 46)
			{
				foundClickedNode = node;
				break;
			}
		}
		if (foundClickedNode == null)
		{
			_editMenuItem.Enabled = false;
			_iconMenuItem.Enabled = false;
			_deleteMenuItem.Enabled = false;
			_showInFolderMenuItem.Enabled = false;
		}
		else if (foundClickedNode == _root)
		{
			_editMenuItem.Enabled = false;
			_iconMenuItem.Enabled = false;
			_deleteMenuItem.Enabled = false;
			_showInFolderMenuItem.Enabled = false;
		}
		else if (foundClickedNode.Node == null)
		{
			// A placeholder, with no Node, can be given a file or folder but has nothing to delete
			// or show.
			_iconMenuItem.Enabled = true;
			_editMenuItem.Enabled = true;
			_deleteMenuItem.Enabled = false;
			_showInFolderMenuItem.Enabled = false;
		}
		else
		{
			_editMenuItem.Enabled = true;
			_iconMenuItem.Enabled = true;
			_deleteMenuItem.Enabled = true;
			_showInFolderMenuItem.Enabled = true;
		}
		_rightClickedTile = foundClickedNode;
		_rightClickMenu.Show(this, where);
	}
	
	/// <summary>
	/// Returns slot indices from the root down to the selection, in the form SelectPath takes; the
	/// root gives an empty list.
	/// </summary>
	public List<int> GetSelectedPath()
	{
		LaunchTile pointer = _selectedOne;
		List<int> turningRoute = new List<int>();
		while (pointer.Parent != null)
		{
			turningRoute.Add(pointer.Slot);
			pointer = pointer.Parent;
		}
		
		turningRoute.Reverse();
		return turningRoute;
	}
	
	/// <summary>
	/// Builds the context menu items in display order and hooks their Click handlers; the Delete
	/// shortcut is set on the Remove Branch item.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		_rightClickMenu = new ContextMenuStrip(components);
		_homeMenuItem = new ToolStripMenuItem();
		_toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
		_editMenuItem = new ToolStripMenuItem();
		_iconMenuItem = new ToolStripMenuItem();
		_toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
		_deleteMenuItem = new ToolStripMenuItem();
		_toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
		_showInFolderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
		_rightClickMenu.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
		this.SuspendLayout();
		// 
		// _rightClickMenu
		// 
		this._rightClickMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._homeMenuItem,
			this._toolStripSeparator2,
			this._editMenuItem,
			this._iconMenuItem,
			this._toolStripSeparator1,
			this._deleteMenuItem,
			this._toolStripSeparator3,
			this._showInFolderMenuItem});
		this._rightClickMenu.Name = "RightClickMenu";
		this._rightClickMenu.Size = new System.Drawing.Size(287, 132);
		// 
		// homeMenuItem
		// 
		this._homeMenuItem.Image = ImageResources.GetBitmap25();
		this._homeMenuItem.Name = "Home";
		this._homeMenuItem.Size = new System.Drawing.Size(286, 22);
		this._homeMenuItem.Text = "Show in File Explorer";
		this._homeMenuItem.Click += new System.EventHandler(this.GoHomeMenuEvent);
		// 
		// toolStripSeparator2
		// 
		this._toolStripSeparator2.Name = "toolStripSeparator2";
		this._toolStripSeparator2.Size = new System.Drawing.Size(283, 6);
		// 
		// editMenuItem
		// 
		this._editMenuItem.Image = ImageResources.GetBitmap19();
		this._editMenuItem.Name = "Edit";
		this._editMenuItem.Size = new System.Drawing.Size(286, 22);
		this._editMenuItem.Text = "Edit...";
		this._editMenuItem.Click += new EventHandler(this.AddFileEvent);
		// 
		// iconMenuItem
		// 
		this._iconMenuItem.Image = ImageResources.GetBitmap10();
		this._iconMenuItem.Name = "AddIcon";
		this._iconMenuItem.Size = new System.Drawing.Size(286, 22);
		this._iconMenuItem.Text = "Add Icon...";
		this._iconMenuItem.Click += new EventHandler(this.AddFolderEvent);
		// 
		// toolStripSeparator1
		// 
		this._toolStripSeparator1.Name = "toolStripSeparator1";
		this._toolStripSeparator1.Size = new System.Drawing.Size(283, 6);
		// 
		// deleteMenuItem
		// 
		this._deleteMenuItem.Image = ImageResources.GetBitmap5();
		this._deleteMenuItem.Name = "Delete";
		this._deleteMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
		this._deleteMenuItem.Size = new System.Drawing.Size(286, 22);
		this._deleteMenuItem.Text = "Remove Branch";
		this._deleteMenuItem.Click += new System.EventHandler(this.DeleteNodeAndTreeMenuCode);
		// 
		// toolStripSeparator3
		// 
		this._toolStripSeparator3.Name = "toolStripSeparator3";
		this._toolStripSeparator3.Size = new System.Drawing.Size(283, 6);
		// 
		// showInFolderMenuItem
		// 
		this._showInFolderMenuItem.Image = ImageResources.GetBitmap11();
		this._showInFolderMenuItem.Name = "ShowInFolder";
		this._showInFolderMenuItem.Size = new System.Drawing.Size(286, 22);
		this._showInFolderMenuItem.Text = "Change Output Folder...";
		this._showInFolderMenuItem.Click += new System.EventHandler(this.ShowInFolderMenuEvent);
		this._rightClickMenu.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		this.ResumeLayout(false);

	}
	
	/// <summary>
	/// For a placeholder, PopulateChildren fills it from the picked file and the full list is
	/// rebuilt; for a tile with an icon, AssignIcon replaces it, and when it is the selection only
	/// a repaint is needed. Otherwise the selection then moves to the tile.
	/// </summary>
	private void AddFileEvent(object sender, System.EventArgs e)
	{
		// The options form is pointed at the clicked tile's node before the picker opens; a null
		// result leaves everything unchanged.
		_optionsForm.SelectNodeFor(_rightClickedTile.Node);
		string filePath = _optionsForm.PickFile();
		if (filePath != null)
		{
			// No picture, add.
			if (_rightClickedTile.Icon == null)
			{
				_rightClickedTile.PopulateChildren(filePath);
				RebuildAllNodesList();
			}
			else
			{
				// Image, change.
				_rightClickedTile.AssignIcon(filePath);
				if (_rightClickedTile == _selectedOne)
				{
					Invalidate();
					return;
				}
			}
			ResetTreeExtensions();
			
			MoveSelectionTo(_rightClickedTile);
			// Child slots not yet listed are added after MoveSelectionTo so that drag-mode drawing
			// includes them.
			foreach (LaunchTile node in _rightClickedTile.Children)
			{
				if (node != null && !_allNodesList.Contains(node))
				{
					_allNodesList.Add(node);
				}
			}
		}
	}
	
	/// <summary>
	/// Same flow as AddFileEvent with a folder picker.
	/// </summary>
	private void AddFolderEvent(object sender, System.EventArgs e)
	{
		_optionsForm.SelectNodeFor(_rightClickedTile.Node);
		string folderPath = _optionsForm.PickFolder();
		if (folderPath != null)
		{
			if (_rightClickedTile.Icon == null)
			{
				_rightClickedTile.PopulateChildren(folderPath);
				RebuildAllNodesList();
			}
			else
			{
				_rightClickedTile.AssignIcon(folderPath);
				if (_rightClickedTile == _selectedOne)
				{
					Invalidate();
					return;
				}
			}
			ResetTreeExtensions();
			
			MoveSelectionTo(_rightClickedTile);
			foreach (LaunchTile node in _rightClickedTile.Children)
			{
				if (node != null && !_allNodesList.Contains(node))
				{
					_allNodesList.Add(node);
				}
			}
		}
	}
	
	private void DeleteNodeAndTreeMenuCode(object sender, System.EventArgs e)
	{
		DeleteNodeAndTree(_rightClickedTile);
	}
	
	public void DeleteSelected()
	{
		DeleteNodeAndTree(_selectedOne);
	}
	
	/// <summary>
	/// The OptionsForm removes the node first. Only when RemoveSelectedNode returns true is the
	/// tile in the parent's slot released and the lists and extents rebuilt, and the parent becomes
	/// the selection. node must have a parent; the Delete key and the menu exclude the root.
	/// </summary>
	void DeleteNodeAndTree(LaunchTile node)
	{
		// Parent and slot are read first, since the tile is released through them.
		LaunchTile updateMe = node.Parent;
		int updateElement = node.Slot;
		
		_optionsForm.RebuildTree();
		_optionsForm.SelectNodeFor(node.Node);

		if (_optionsForm.RemoveSelectedNode())
		{
			updateMe.Children[updateElement].Release();
			ResetTreeExtensions();
			RebuildAllNodesList();
			MoveSelectionTo(updateMe);
			Invalidate();
		}
	}
	
	/// <summary>
	/// Passes the directory part of the node's IconPath to Process.Start.
	/// </summary>
	private void ShowInFolderMenuEvent(object sender, System.EventArgs e)
	{
		System.Diagnostics.Process.Start(
			Path.GetDirectoryName(_rightClickedTile.Node.IconPath));
	}
	
	private void GoHomeMenuEvent(object sender, System.EventArgs e)
	{
		MoveSelectionTo(_root);
	}
	
	private sealed class NodeIndexMap : Dictionary<LaunchTile, int>
	{
	}
}
