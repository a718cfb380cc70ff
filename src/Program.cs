using System;
using System.Windows.Forms;

/// <summary>
/// Starts the tray host.
/// </summary>
internal static class Program
{
	[STAThread]
	private static void Main()
	{
		Application.Run(new AppHost());
	}
}
