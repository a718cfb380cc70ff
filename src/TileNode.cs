using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// One tile of the launcher tree: its window, what it starts, the arguments mapped to letters and
/// its four child slots (top, left, bottom, right). Tiles are 46 px and sit 52 px from their
/// parent, in the direction of their slot.
/// </summary>
public sealed class TileNode
{
	/// <summary>
	/// The root tile, placed at x, y.
	/// </summary>
	public TileNode(BlankForm form, int x, int y, Corner direction, int colorSlot)
	{
		this.Form = form;
		this.Direction = direction;
		this.Form.Location = new Point(x, y);
		this.SetColorSlot(colorSlot);
	}

	/// <summary>
	/// A child tile, placed 52 px from its parent on the side that direction names.
	/// </summary>
	public TileNode(ImageForm form, TileNode parent, Corner direction, int colorSlot)
	{
		this.Form = form;
		this.Parent = parent;
		this.Direction = direction;
		Point location = parent.Form.Location;
		switch (direction)
		{
		case Corner.Top:
			location.Y -= 52;
			break;
		case Corner.Left:
			location.X -= 52;
			break;
		case Corner.Bottom:
			location.Y += 52;
			break;
		case Corner.Right:
			location.X += 52;
			break;
		}
		this.Form.Location = location;
		this.SetColorSlot(colorSlot);
	}

	/// <summary>
	/// The colour slot, an index into OptionsStore's colour tables.
	/// </summary>
	public int GetColorSlot()
	{
		return this.Form.Surface.colorSlot;
	}

	public void SetColorSlot(int colorSlot)
	{
		this.Form.Surface.colorSlot = colorSlot;
		this.Form.Surface.Redraw();
	}

	/// <summary>
	/// Takes path as what the tile starts and shows its icon; a path that is no file or folder
	/// leaves the tile without one.
	/// </summary>
	public void SetIcon(string path)
	{
		this.IconPath = path;
		using (Icon icon = FileIconHelper.GetFileIcon(path))
		{
			this.Form.Surface.SetImage(icon == null ? null : icon.ToBitmap());
		}
		this.Form.Surface.Redraw();
	}

	public ImageForm Form;

	public string DisplayName = string.Empty;

	public string IconPath = string.Empty;

	public Dictionary<Keys, string> KeyMap = new Dictionary<Keys, string>();

	public TileNode[] Children = new TileNode[4];

	public Corner Direction;

	public TileNode Parent;
}
