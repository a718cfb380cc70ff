using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// A global low-level keyboard hook. Key handlers run on the thread that installed the hook, as
/// Windows calls a low-level hook there; a handler that sets handled swallows the key.
/// </summary>
public sealed class HookManager
{
	private const int WH_KEYBOARD_LL = 13;
	private const int WM_KEYDOWN = 0x100;
	private const int WM_KEYUP = 0x101;
	private const int WM_SYSKEYDOWN = 0x104;
	private const int WM_SYSKEYUP = 0x105;

	private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

	[DllImport("user32.dll")]
	private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

	[DllImport("user32.dll")]
	private static extern bool UnhookWindowsHookEx(IntPtr hhk);

	[DllImport("user32.dll")]
	private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

	public void AddKeyDownHandler(KeyInterceptHandler handler)
	{
		this.keyDown += handler;
	}

	public void AddKeyUpHandler(KeyInterceptHandler handler)
	{
		this.keyUp += handler;
	}

	public void RemoveKeyDownHandler(KeyInterceptHandler handler)
	{
		this.keyDown -= handler;
	}

	public void RemoveKeyUpHandler(KeyInterceptHandler handler)
	{
		this.keyUp -= handler;
	}

	/// <summary>
	/// The hook is installed with no module handle; the procedure is kept in a field so the
	/// collector leaves it while the hook holds it.
	/// </summary>
	public void Install()
	{
		this.context = SynchronizationContext.Current;
		this.thread = Thread.CurrentThread;
		this.proc = new LowLevelKeyboardProc(this.HookProc);
		this.hook = SetWindowsHookEx(WH_KEYBOARD_LL, this.proc, IntPtr.Zero, 0);
	}

	public void Uninstall()
	{
		if (this.hook != IntPtr.Zero)
		{
			UnhookWindowsHookEx(this.hook);
			this.hook = IntPtr.Zero;
		}
	}

	private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
	{
		if (nCode >= 0 && this.hook != IntPtr.Zero)
		{
			// KBDLLHOOKSTRUCT starts with the virtual-key code.
			Keys key = (Keys)Marshal.ReadInt32(lParam);
			int message = wParam.ToInt32();
			bool handled = false;
			if (this.context != null && Thread.CurrentThread != this.thread)
			{
				this.context.Send(delegate(object state) { handled = this.Dispatch(message, key); }, null);
			}
			else
			{
				handled = this.Dispatch(message, key);
			}
			if (handled)
			{
				return (IntPtr)1;
			}
		}
		return CallNextHookEx(this.hook, nCode, wParam, lParam);
	}

	private bool Dispatch(int message, Keys key)
	{
		bool handled = false;
		KeyInterceptHandler handler = null;
		if (message == WM_KEYDOWN || message == WM_SYSKEYDOWN)
		{
			handler = this.keyDown;
		}
		else if (message == WM_KEYUP || message == WM_SYSKEYUP)
		{
			handler = this.keyUp;
		}
		if (handler != null)
		{
			handler(key, ref handled);
		}
		return handled;
	}

	private KeyInterceptHandler keyDown;

	private KeyInterceptHandler keyUp;

	private LowLevelKeyboardProc proc;

	private IntPtr hook;

	private SynchronizationContext context;

	private Thread thread;
}
