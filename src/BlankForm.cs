/// <summary>
/// The root tile. It carries the program's icon and shows while a selection is open.
/// </summary>
public sealed class BlankForm : ImageForm
{
	public BlankForm()
	{
		this.Surface.SetImage(ImageResources.GetIcon().ToBitmap());
	}

	public void ShowOverlay()
	{
		this.Show();
	}

	public void HideOverlay()
	{
		this.Hide();
	}
}
