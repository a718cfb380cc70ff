using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Draws a tile: the fill, art and border of its colour slot, and its image in the middle.
/// </summary>
public sealed class Surface : Control
{
	public Surface()
	{
		this.DoubleBuffered = true;
	}

	/// <summary>
	/// Sets the tile's image; Redraw() shows it.
	/// </summary>
	public void SetImage(Bitmap image)
	{
		this.image = image;
	}

	public Bitmap GetImage()
	{
		return this.image;
	}

	public void Redraw()
	{
		this.Invalidate();
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Rectangle rect = this.ClientRectangle;
		using (Brush brush = new SolidBrush(OptionsStore.brushColors[this.colorSlot]))
		{
			e.Graphics.FillRectangle(brush, rect);
		}
		e.Graphics.DrawImage(OptionsStore.icons[this.colorSlot], rect);
		rect.Width -= 1;
		rect.Height -= 1;
		using (Pen pen = new Pen(OptionsStore.penColors[this.colorSlot]))
		{
			e.Graphics.DrawRectangle(pen, rect);
		}
		if (this.image != null)
		{
			e.Graphics.DrawImage(this.image, (this.Width - 32) / 2, (this.Height - 32) / 2, 32, 32);
		}
	}

	private Bitmap image;

	internal int colorSlot;
}
