using System.Windows.Forms;

/// <summary>
/// The tab control that holds the settings dialog's hierarchy and map views.
/// </summary>
public sealed class GradientTabControl : TabControl
{
}
