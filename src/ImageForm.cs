using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A tile window: a borderless, topmost 46 px square whose Surface draws the tile.
/// </summary>
public class ImageForm : Form
{
	public ImageForm()
	{
		this.Surface = new Surface();
		this.Surface.Dock = DockStyle.Fill;
		this.Controls.Add(this.Surface);
		this.FormBorderStyle = FormBorderStyle.None;
		this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.Manual;
		this.TopMost = true;
		this.ClientSize = new Size(46, 46);
	}

	protected override bool ShowWithoutActivation
	{
		get
		{
			return true;
		}
	}

	public readonly Surface Surface;
}
