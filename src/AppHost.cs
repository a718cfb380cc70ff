/*
 * Runs a form that stays out of the taskbar and owns a keyboard hook, a tray menu and a popup tip,
 * and turns key chords into navigation over a tree of tiles. Each hook event updates pressedKeys
 * and asks the store's KeyMap whether the chord is held. The first match opens the overlay, and
 * arrows move once per press. Return or an extra letter starts the highlighted node on a worker
 * thread, and then EndSelection hides the overlay and returns to the root.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;

public sealed class AppHost : Form
{
	public AppHost()
	{
		this.InitializeComponent();
	}

	/// <summary>
	/// Replaces the creation parameters with fixed style values and a zero width and height; the
	/// link demand requires immediate callers to hold unmanaged-code permission.
	/// </summary>
	protected override CreateParams CreateParams
	{
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		get
		{
			CreateParams createParams = base.CreateParams;
			createParams.ExStyle = 128;
			createParams.Style = -1878458368;
			createParams.Width = 0;
			createParams.Height = 0;
			return createParams;
		}
	}

	/// <summary>
	/// Creation order matters: the controller needs the popup tip, and the options store needs the
	/// controller and this form. A failed config load shows a message and sets isError, which makes
	/// AppHost_Shown and ShowSettings close the form.
	/// </summary>
	private void AppHost_Load(object sender, EventArgs e)
	{
		this.popupTip = new PopupTip();
		this.popupTip.Visible = false;
		this.hook = new HookManager();
		this.hook.AddKeyDownHandler(new KeyInterceptHandler(this.AppHost_KeyDown));
		this.hook.AddKeyUpHandler(new KeyInterceptHandler(this.AppHost_KeyUp));
		this.hook.Install();
		this.Controller = new TileController(this, this.popupTip);
		AppHost.Manager = new OptionsStore(this.Controller, this);
		if (AppHost.Manager.Load("Amethyst.cfg"))
		{
			return;
		}
		MessageBox.Show("配置信息载入失败，请检查配置信息", "配置信息载入失败", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		this.isError = true;
	}

	/// <summary>
	/// When closeOnRelease is set, selection lasts only while the chord is held: releasing any
	/// chord key ends it. Arrow flags are cleared so the next press moves again.
	/// </summary>
	private void AppHost_KeyUp(Keys key, ref bool handled)
	{
		// wasActive is read before the release, so only a change from matching to not matching
		// ends the selection; releasing a key outside the chord leaves the match, and the overlay,
		// as they were.
		bool wasActive = this.isChordActive;
		this.pressedKeys.Remove(key);
		handled = false;
		if (AppHost.Manager.closeOnRelease)
		{
			this.isChordActive = AppHost.Manager.keys.MatchesChord(this.pressedKeys);
			if (!this.isChordActive && wasActive)
			{
				this.EndSelection();
			}
		}
		if (key == Keys.Up)
		{
			this.isPressUp = false;
		}
		if (key == Keys.Down)
		{
			this.isPressDown = false;
		}
		if (key == Keys.Left)
		{
			this.isPressLeft = false;
		}
		if (key == Keys.Right)
		{
			this.isPressRight = false;
		}
		this.isLaunchBlocked = false;
	}

	/// <summary>
	/// Records the key and sets handled, which the hook receives by ref. isNewKey is true only when
	/// the key was not already held, so auto-repeat never moves or launches twice: holding Up
	/// repeats this call, but the count stays the same.
	/// </summary>
	private void AppHost_KeyDown(Keys key, ref bool handled)
	{
		bool selectionOpen = !AppHost.Manager.closeOnRelease && this.isOverlayOpen;
		bool wasActive = this.isChordActive;
		int count = this.pressedKeys.Count;
		this.pressedKeys[key] = true;
		handled = false;
		bool isNewKey = this.pressedKeys.Count > count;
		// When closeOnRelease is not set, the overlay stays open after the chord is released.
		// Pressing the full chord again with exactly the required key count closes it.
		if (selectionOpen)
		{
			// In this mode the chord counts as active whatever is held, so arrows keep navigating
			// after the chord keys were let go.
			this.isChordActive = true;
			if (AppHost.Manager.keys.MatchesChord(this.pressedKeys))
			{
				handled = true;
				// Example: with Ctrl+Alt+Space (3 keys), pressing Space again while Ctrl and Alt
				// are held gives a count of 3 and a new key, so the overlay closes; with an arrow
				// also held the count is 4 and it stays open.
				if (AppHost.Manager.keys.GetRequiredKeyCount() == this.pressedKeys.Count && isNewKey)
				{
					this.EndSelection();
					return;
				}
			}
		}
		else
		{
			this.isChordActive = AppHost.Manager.keys.MatchesChord(this.pressedKeys);
		}
		if (this.isChordActive)
		{
			if (!wasActive)
			{
				handled = this.StartSelection();
			}
			else
			{
				handled = true;
			}
			if (isNewKey)
			{
				if (key == Keys.Up)
				{
					this.MoveUp();
				}
				else if (key == Keys.Down)
				{
					this.MoveDown();
				}
				if (key == Keys.Left)
				{
					this.MoveLeft();
				}
				else if (key == Keys.Right)
				{
					this.MoveRight();
				}
				if (key == Keys.Return)
				{
					this.Launch(true, Keys.None);
					handled = this.EndSelection();
					return;
				}
				// Letter launch needs a key beyond the chord, e.g. Ctrl+Alt+Space (3 keys) plus A
				// makes 4. isLaunchBlocked, set right after a launch, holds it off until some key is
				// released.
				if (!this.isLaunchBlocked && this.isChordActive && this.pressedKeys.Count > AppHost.Manager.keys.GetRequiredKeyCount())
				{
					// Only one-character letter names such as "A" for Keys.A pass; names such as
					// "F1" or "D5" are longer and never launch.
					string keyName = key.ToString();
					if (keyName.Length == 1 && char.IsLetter(keyName[0]))
					{
						this.Launch(true, key);
						handled = this.EndSelection();
					}
				}
			}
		}
	}

	private void AppHost_FormClosed(object sender, FormClosedEventArgs e)
	{
		this.popupTip.Close();
		this.popupTip.Dispose();
		this.mainTrayIcon.Dispose();
		this.hook.Uninstall();
	}

	/// <summary>
	/// With the root highlighted, settings open on a new thread that marshals back to the UI
	/// thread, and only when showSettingsOnRoot is true. Otherwise ActiveNode is copied into
	/// launchNode and LaunchNode starts with the letter key or Keys.None. isLaunching stays set
	/// until the next StartSelection, so a second launch in the same selection, such as the one
	/// EndSelection may make, returns early.
	/// </summary>
	private void Launch(bool showSettingsOnRoot, Keys key)
	{
		if (this.isLaunching)
		{
			return;
		}
		if (this.Controller.ActiveNode == this.Controller.RootNode)
		{
			if (!showSettingsOnRoot)
			{
				return;
			}
			new Thread(new ThreadStart(this.ShowSettings)).Start();
		}
		else
		{
			this.launchNode = this.Controller.ActiveNode;
			this.isLaunching = true;
			new Thread(new ParameterizedThreadStart(this.LaunchNode)).Start(key);
		}
		if (showSettingsOnRoot)
		{
			this.isLaunchBlocked = true;
		}
	}

	/// <summary>
	/// Each arrow moves at most once per press: the flag is set here and cleared only by that
	/// arrow's KeyUp; the other three Move methods follow the same pattern.
	/// </summary>
	private void MoveUp()
	{
		if (!this.isChordActive || this.isPressUp)
		{
			return;
		}
		this.Controller.Navigate(Corner.WINDOW_POSITION_UP);
		this.isPressUp = true;
	}

	private void MoveDown()
	{
		if (!this.isChordActive || this.isPressDown)
		{
			return;
		}
		this.Controller.Navigate(Corner.WINDOW_POSITION_DOWN);
		this.isPressDown = true;
	}

	private void MoveLeft()
	{
		if (!this.isChordActive || this.isPressLeft)
		{
			return;
		}
		this.Controller.Navigate(Corner.WINDOW_POSITION_LEFT);
		this.isPressLeft = true;
	}

	private void MoveRight()
	{
		if (!this.isChordActive || this.isPressRight)
		{
			return;
		}
		this.Controller.Navigate(Corner.WINDOW_POSITION_RIGHT);
		this.isPressRight = true;
	}

	/// <summary>
	/// Returns the value the key handlers pass back as handled. With the overlay open it closes it
	/// and returns true; otherwise it returns true only if more than one key is held, e.g. Ctrl
	/// plus a letter gives 2 and true, a lone letter gives 1 and false.
	/// </summary>
	private bool EndSelection()
	{
		if (this.isOverlayOpen)
		{
			// With launchOnRelease and closeOnRelease set, releasing the chord launches the
			// highlighted tile. Passing false skips the settings dialog when root is highlighted.
			if (AppHost.Manager.launchOnRelease && !this.isLaunching && AppHost.Manager.closeOnRelease)
			{
				this.Launch(false, Keys.None);
			}
			((BlankForm)this.Controller.RootNode.Form).HideOverlay();
			this.Controller.ResetToRoot();
			this.popupTip.Hide();
			this.isOverlayOpen = false;
			this.isChordActive = false;
			this.isLaunchBlocked = false;
			// This drops keys that are still physically held; their later KeyUp finds nothing to
			// remove.
			this.pressedKeys.Clear();
			return true;
		}
		return this.pressedKeys.Count > 1;
	}

	private bool StartSelection()
	{
		if (!this.isChordActive)
		{
			return false;
		}
		((BlankForm)this.Controller.RootNode.Form).ShowOverlay();
		this.Controller.Navigate(Corner.WINDOW_POSITION_ACTIVATE);
		this.isOverlayOpen = true;
		this.isLaunching = false;
		return true;
	}

	/// <summary>
	/// Runs on any thread; InvokeRequired re-enters it on the UI thread. A non-null dlgSettings
	/// marks an open dialog, so further calls do nothing until it is disposed. The key handlers are
	/// detached around the modal ShowDialog so typing in the dialog does not drive the overlay.
	/// </summary>
	private void ShowSettings()
	{
		if (base.InvokeRequired)
		{
			base.Invoke(new MethodInvoker(this.ShowSettings));
			return;
		}
		if (this.dlgSettings == null)
		{
			this.popupTip.Hide();
			this.dlgSettings = new OptionsForm(this);
			this.dlgSettings.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
			this.dlgSettings.mainTabs.SelectedIndex = 0;
			if (!this.dlgSettings.Visible)
			{
				this.DetachHook();
				this.dlgSettings.ShowDialog();
				if (this.isError)
				{
					base.Close();
				}
				this.AttachHook();
			}
			this.dlgSettings.Activate();
			this.dlgSettings.Dispose();
			this.dlgSettings = null;
		}
	}

	private void LaunchNode(object state)
	{
		Keys keys = (Keys)state;
		// With no letter, or a letter that has no entry in KeyMap, the program starts without
		// arguments. A program that cannot be started is reported instead of ending this thread,
		// and with it the application.
		try
		{
			if (keys == Keys.None)
			{
				Process.Start(this.launchNode.IconPath);
				return;
			}
			if (this.launchNode.KeyMap.ContainsKey(keys))
			{
				Process.Start(this.launchNode.IconPath, this.launchNode.KeyMap[keys]);
				return;
			}
			Process.Start(this.launchNode.IconPath);
		}
		catch (Exception ex)
		{
			MessageBox.Show(this.launchNode.IconPath + "\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	private void trayMenuItemExit_Click(object sender, EventArgs e)
	{
		base.Close();
	}

	private void trayMenuItemEdit_Click(object sender, EventArgs e)
	{
		this.ShowSettings();
	}

	private void trayMenuItemAbout_Click(object sender, EventArgs e)
	{
		if (this.dlgSettings == null)
		{
			this.dlgSettings = new OptionsForm(this);
			this.dlgSettings.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
			this.dlgSettings.mainTabs.SelectedIndex = 2;
			if (!this.dlgSettings.Visible)
			{
				this.DetachHook();
				this.dlgSettings.ShowDialog();
				this.AttachHook();
			}
			else
			{
				this.dlgSettings.Focus();
			}
			this.dlgSettings.Dispose();
			this.dlgSettings = null;
		}
	}

	/// <summary>
	/// A new delegate for the same method and instance compares equal to the one registered
	/// earlier, which is what removal has to match.
	/// </summary>
	private void DetachHook()
	{
		this.hook.RemoveKeyDownHandler(new KeyInterceptHandler(this.AppHost_KeyDown));
		this.hook.RemoveKeyUpHandler(new KeyInterceptHandler(this.AppHost_KeyUp));
	}

	private void AttachHook()
	{
		this.hook.AddKeyDownHandler(new KeyInterceptHandler(this.AppHost_KeyDown));
		this.hook.AddKeyUpHandler(new KeyInterceptHandler(this.AppHost_KeyUp));
	}

	private void mainTrayIcon_DoubleClick(object sender, EventArgs e)
	{
		this.ShowSettings();
	}

	private void toolTip_Draw(object sender, DrawToolTipEventArgs e)
	{
		e.DrawBackground();
		e.DrawBorder();
		e.DrawText();
	}

	private void AppHost_Shown(object sender, EventArgs e)
	{
		if (this.isError)
		{
			base.Close();
		}
	}

	/// <summary>
	/// Uses the executable's folder and the file's associated program; any failure, including a
	/// missing file, shows a hint instead.
	/// </summary>
	private void ShowConfigCommand_Click(object sender, EventArgs e)
	{
		try
		{
			Process.Start(Path.GetDirectoryName(Application.ExecutablePath) + "\\Amethyst.cfg");
		}
		catch
		{
			MessageBox.Show("软件无法找到配置文件Amethyst.cfg，请手动从软件根目录下开启", "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Form Component Designer Generated Code

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private IContainer components;
	private NotifyIcon mainTrayIcon;
	private ContextMenuStrip trayMenu;
	private ToolStripMenuItem trayMenuItemExit;
	private ToolStripMenuItem trayMenuItemAbout;
	private ToolStripSeparator traySeparatorExit;
	private ToolStripMenuItem trayMenuItemEdit;
	private ToolStripSeparator traySeparatorEdit;
	private ToolStripMenuItem mainShowConfigCommand;
	/// <summary>
	/// Set of keys currently held; only the keys matter and every value is true. Its Count drives
	/// isNewKey and the comparisons with the required key count.
	/// </summary>
	private Dictionary<Keys, bool> pressedKeys = new Dictionary<Keys, bool>();

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppHost));

		this.mainTrayIcon = new System.Windows.Forms.NotifyIcon(this.components);

		this.trayMenu = new System.Windows.Forms.ContextMenuStrip(this.components);

		this.trayMenuItemEdit = new System.Windows.Forms.ToolStripMenuItem();

		this.traySeparatorEdit = new System.Windows.Forms.ToolStripSeparator();

		this.mainShowConfigCommand = new System.Windows.Forms.ToolStripMenuItem();

		this.trayMenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();

		this.traySeparatorExit = new System.Windows.Forms.ToolStripSeparator();

		this.trayMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();

		trayMenu.SuspendLayout();
		SuspendLayout();

		mainTrayIcon.ContextMenuStrip = this.trayMenu;
		mainTrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("mainTrayIcon.Icon")));
		mainTrayIcon.Text = "Amethyst";
		mainTrayIcon.Visible = true;
		mainTrayIcon.DoubleClick += new System.EventHandler(mainTrayIcon_DoubleClick);
		ToolStripItem[] items = new ToolStripItem[] {
																	   this.trayMenuItemEdit, 
																	   this.traySeparatorEdit, 
																	   this.mainShowConfigCommand, 
																	   this.trayMenuItemAbout, 
																	   this.traySeparatorExit, 
																	   this.trayMenuItemExit};
		trayMenu.Items.AddRange(items);
		trayMenu.Name = "trayMenu";
		trayMenu.Size = new System.Drawing.Size(188, 126);

		trayMenuItemEdit.Image = ImageResources.GetBitmap6();

		trayMenuItemEdit.Name = "trayMenuItemEdit";
		trayMenuItemEdit.Size = new System.Drawing.Size(187, 22);
		trayMenuItemEdit.Text = "设置(&Edit)";
		trayMenuItemEdit.Click += new System.EventHandler(trayMenuItemEdit_Click);
		traySeparatorEdit.Name = "traySeparatorEdit";
		traySeparatorEdit.Size = new System.Drawing.Size(184, 6);

		mainShowConfigCommand.Image = ImageResources.GetBitmap15();

		mainShowConfigCommand.Name = "mainShowConfigCommand";
		mainShowConfigCommand.Size = new System.Drawing.Size(187, 22);
		mainShowConfigCommand.Text = "打开配置文件(&S)";
		mainShowConfigCommand.Click += new System.EventHandler(ShowConfigCommand_Click);

		trayMenuItemAbout.Image = ImageResources.GetBitmap16();

		trayMenuItemAbout.Name = "trayMenuItemAbout";
		trayMenuItemAbout.Size = new System.Drawing.Size(187, 22);
		trayMenuItemAbout.Text = "设置(&Setting)...";
		trayMenuItemAbout.Click += new System.EventHandler(trayMenuItemAbout_Click);
		traySeparatorExit.Name = "traySeparatorExit";
		traySeparatorExit.Size = new System.Drawing.Size(184, 6);

		trayMenuItemExit.Image = ImageResources.GetBitmap8();

		trayMenuItemExit.Name = "trayMenuItemExit";
		trayMenuItemExit.Size = new System.Drawing.Size(187, 22);
		trayMenuItemExit.Text = "退出(&Exit)";
		trayMenuItemExit.Click += new System.EventHandler(trayMenuItemExit_Click);
		AutoScaleDimensions = new System.Drawing.SizeF(6, 12);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		ClientSize = new System.Drawing.Size(109, 30);
		Name = "AppHost";
		ShowIcon = false;
		ShowInTaskbar = false;
		Text = "Amethyst";
		FormClosed += new System.Windows.Forms.FormClosedEventHandler(AppHost_FormClosed);
		Load += new System.EventHandler(AppHost_Load);
		Shown += new System.EventHandler(AppHost_Shown);
		trayMenu.ResumeLayout(false);
		ResumeLayout(false);
	}

	#endregion

	private HookManager hook;

	public TileController Controller;

	public static OptionsStore Manager;

	private OptionsForm dlgSettings;

	private TileNode launchNode;

	private PopupTip popupTip;

	private bool isOverlayOpen;

	private bool isLaunching;

	private bool isPressUp;

	private bool isPressDown;

	private bool isPressLeft;

	private bool isPressRight;

	private bool isChordActive;

	private bool isLaunchBlocked;

	private bool isError;

	private delegate void ActionHandler(object p0);
}
