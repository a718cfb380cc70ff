using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// One tile of the map listing view. Left and Top are the tile's world position; tiles are 46
/// pixels square and sit 52 pixels (46 plus a 6 pixel gap) from their parent in slots 0 to 3: top,
/// left, bottom, right. A tile with a Node shows that TileNode; a tile without one is an empty
/// slot that can take a file or folder. Every edit made here keeps the TileNode tree in step with
/// the tiles, because that tree is what gets saved and what the hierarchy view is rebuilt from.
/// </summary>
public sealed class LaunchTile
{
	const int TileSize = 46;
	const int TileSpacing = 52;
	const int IconSize = 32;
	
	// Opacity is counted in steps: a full fade takes FadeSteps timer ticks of 16 ms.
	const int FadeSteps = 10;
	const int DimLevel = 4;
	
	int _opacity = FadeSteps;
	int _targetOpacity = FadeSteps;
	
	public LaunchTile(int left, int top, int slot)
	{
		Left = left;
		Top = top;
		Slot = slot;
		// A tile that was never moved goes back to where it was made.
		AnchorPoint = new Point(left, top);
	}
	
	public int Left;
	public int Top;
	public int Slot;
	public LaunchTile Parent;
	public LaunchTile[] Children = new LaunchTile[4];
	public TileNode Node;
	public Bitmap Icon;
	public NodeKind Kind;
	public Point AnchorPoint;
	public bool IsHighlighted;
	
	#region Anchor
	
	public void SaveAnchor()
	{
		AnchorPoint = new Point(Left, Top);
	}
	
	public void RestoreAnchor()
	{
		Left = AnchorPoint.X;
		Top = AnchorPoint.Y;
	}
	
	#endregion
	
	#region Fading
	
	public void StartFadeIn()
	{
		_targetOpacity = FadeSteps;
	}
	
	public void StartFadeOut()
	{
		_targetOpacity = 0;
	}
	
	public void StartDim()
	{
		_targetOpacity = DimLevel;
	}
	
	public void SetOpaque()
	{
		_opacity = FadeSteps;
		_targetOpacity = FadeSteps;
	}
	
	public void SetDimmed()
	{
		_opacity = DimLevel;
		_targetOpacity = DimLevel;
	}
	
	public void SetTransparent()
	{
		_opacity = 0;
		_targetOpacity = 0;
	}
	
	/// <summary>
	/// Used on a tile whose fade is done but which has to appear: it drops to fully transparent
	/// and fades in from nothing.
	/// </summary>
	public void HideImmediately()
	{
		_opacity = 0;
		_targetOpacity = FadeSteps;
	}
	
	/// <summary>
	/// Moves the opacity one step toward its target. Returns true once the target is reached.
	/// </summary>
	public bool StepFade()
	{
		if (_opacity < _targetOpacity)
		{
			_opacity++;
		}
		else if (_opacity > _targetOpacity)
		{
			_opacity--;
		}
		return _opacity == _targetOpacity;
	}
	
	public bool IsFadeDone()
	{
		return _opacity == _targetOpacity;
	}
	
	public bool IsVisible()
	{
		return _opacity > 0;
	}
	
	/// <summary>
	/// Sort key for layering. Lists are sorted ascending and painted in reverse, so the lowest
	/// value is painted last: tiles fading in or opaque 0, dimmed 1, fading out or transparent 2.
	/// </summary>
	public int GetDisplayState()
	{
		if (_targetOpacity == 0)
		{
			return 2;
		}
		if (_targetOpacity < FadeSteps)
		{
			return 1;
		}
		return 0;
	}
	
	#endregion
	
	#region Drawing
	
	/// <summary>
	/// Draws the tile at Left + x, Top + y at its current opacity, the way Surface draws the
	/// overlay tile: fill, art and border of the colour slot, and the icon in the middle. An empty
	/// slot is a faint outline. A highlighted tile gets a stronger border.
	/// </summary>
	public void Draw(Graphics g, int x, int y)
	{
		if (_opacity <= 0)
		{
			return;
		}
		
		int alpha = _opacity * 255 / FadeSteps;
		Rectangle rect = new Rectangle(Left + x, Top + y, TileSize, TileSize);
		
		if (Node == null)
		{
			int outlineAlpha = IsHighlighted ? alpha : alpha * 3 / 8;
			using (Pen pen = new Pen(Color.FromArgb(outlineAlpha, Color.DimGray)))
			{
				pen.DashStyle = DashStyle.Dash;
				g.DrawRectangle(pen, rect.X, rect.Y, TileSize - 1, TileSize - 1);
			}
			return;
		}
		
		int slot = Node.GetColorSlot();
		ImageAttributes attributes = null;
		if (_opacity < FadeSteps)
		{
			ColorMatrix matrix = new ColorMatrix();
			matrix.Matrix33 = (float)_opacity / FadeSteps;
			attributes = new ImageAttributes();
			attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
		}
		
		try
		{
			using (Brush brush = new SolidBrush(Color.FromArgb(alpha, OptionsStore.brushColors[slot])))
			{
				g.FillRectangle(brush, rect);
			}
			DrawImage(g, OptionsStore.icons[slot], rect, attributes);
			
			using (Pen pen = new Pen(Color.FromArgb(alpha, OptionsStore.penColors[slot])))
			{
				g.DrawRectangle(pen, rect.X, rect.Y, TileSize - 1, TileSize - 1);
				if (IsHighlighted)
				{
					g.DrawRectangle(pen, rect.X + 1, rect.Y + 1, TileSize - 3, TileSize - 3);
				}
			}
			
			if (Icon != null)
			{
				Rectangle iconRect = new Rectangle(
					rect.X + (TileSize - IconSize) / 2,
					rect.Y + (TileSize - IconSize) / 2,
					IconSize, IconSize);
				DrawImage(g, Icon, iconRect, attributes);
			}
		}
		finally
		{
			if (attributes != null)
			{
				attributes.Dispose();
			}
		}
	}
	
	static void DrawImage(Graphics g, Image image, Rectangle rect, ImageAttributes attributes)
	{
		if (image == null)
		{
			return;
		}
		if (attributes == null)
		{
			g.DrawImage(image, rect);
		}
		else
		{
			g.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
		}
	}
	
	#endregion
	
	#region Editing
	
	/// <summary>
	/// Icon becomes the file's icon, or null when the path has none.
	/// </summary>
	public void LoadIcon(string path)
	{
		using (Icon fileIcon = FileIconHelper.GetFileIcon(path))
		{
			Icon = fileIcon == null ? null : fileIcon.ToBitmap();
		}
	}
	
	/// <summary>
	/// A filled tile takes a new path. Node.SetIcon keeps the overlay tile in step.
	/// </summary>
	public void AssignIcon(string path)
	{
		Node.DisplayName = DisplayNameFor(path);
		Node.SetIcon(path);
		LoadIcon(path);
	}
	
	/// <summary>
	/// An empty slot becomes a tile for path: a new TileNode is linked into the parent's slot, and
	/// the tile gets empty child slots on every side except the one facing its parent.
	/// </summary>
	public void PopulateChildren(string path)
	{
		TileNode node = new TileNode(new ImageForm(), Parent.Node, (Corner)Slot, 0);
		node.DisplayName = DisplayNameFor(path);
		node.SetIcon(path);
		Parent.Node.Children[Slot] = node;
		Node = node;
		LoadIcon(path);
		
		int facing = (int)OptionsStore.corners[Slot];
		for (int i = 0; i < 4; i++)
		{
			if (i == facing)
			{
				continue;
			}
			LaunchTile child;
			switch (i)
			{
			case 0:
				child = new LaunchTile(Left, Top - TileSpacing, 0);
				break;
			case 1:
				child = new LaunchTile(Left - TileSpacing, Top, 1);
				break;
			case 2:
				child = new LaunchTile(Left, Top + TileSpacing, 2);
				break;
			default:
				child = new LaunchTile(Left + TileSpacing, Top, 3);
				break;
			}
			child.Parent = this;
			Children[i] = child;
		}
	}
	
	/// <summary>
	/// p is in world coordinates. A visible tile other than the root takes the first dropped path
	/// when p lies inside it: an empty slot is filled, a filled tile gets the new path.
	/// </summary>
	public bool TryDrop(DragEventArgs e, Point p)
	{
		if (Parent == null || !IsVisible())
		{
			return false;
		}
		if (!(Left < p.X && p.X < Left + TileSize && Top < p.Y && p.Y < Top + TileSize))
		{
			return false;
		}
		if (!e.Data.GetDataPresent(DataFormats.FileDrop))
		{
			return false;
		}
		string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);
		
		if (Node == null)
		{
			PopulateChildren(paths[0]);
		}
		else
		{
			AssignIcon(paths[0]);
		}
		return true;
	}
	
	/// <summary>
	/// Swaps the contents (Node and Icon) of two filled tiles; the tiles themselves keep their
	/// places, parents, slots and child tiles. Both TileNodes are then relinked from the tiles, so
	/// a swap with a descendant comes out right too.
	/// </summary>
	public void SwapWith(LaunchTile other)
	{
		TileNode node = Node;
		Node = other.Node;
		other.Node = node;
		
		Bitmap icon = Icon;
		Icon = other.Icon;
		other.Icon = icon;
		
		Relink();
		other.Relink();
	}
	
	/// <summary>
	/// Removes the branch: the tile becomes an empty slot again and its parent's TileNode loses
	/// the child.
	/// </summary>
	public void Release()
	{
		Parent.Node.Children[Slot] = null;
		Node = null;
		Icon = null;
		IsHighlighted = false;
		for (int i = 0; i < Children.Length; i++)
		{
			Children[i] = null;
		}
	}
	
	/// <summary>
	/// Makes this tile's TileNode match the map: its direction, parent and the parent's slot, and
	/// its children taken from the child tiles.
	/// </summary>
	void Relink()
	{
		Node.Direction = (Corner)Slot;
		Node.Parent = Parent.Node;
		Parent.Node.Children[Slot] = Node;
		for (int i = 0; i < 4; i++)
		{
			TileNode childNode = Children[i] != null ? Children[i].Node : null;
			Node.Children[i] = childNode;
			if (childNode != null)
			{
				childNode.Parent = Node;
			}
		}
	}
	
	static string DisplayNameFor(string path)
	{
		return File.Exists(path) ? Path.GetFileNameWithoutExtension(path) : path;
	}
	
	#endregion
}
