/*
 * Creates Windows shortcut files through the shell link COM object. An instance wraps one link
 * object: setters forward to IShellLink and getters copy into 260-character buffers. SaveTo sets
 * the target, uses the target's folder as working directory unless one was set, and writes the
 * file through IPersistFile. CreateShortcut does the same in one static call on a temporary
 * object, and the instance's COM reference is released by Dispose or, if Dispose is never called,
 * by the finalizer.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Text;
using System.Runtime.CompilerServices;

public sealed class ShortcutWriter : IDisposable
{
	/// <summary>
	/// Buffer for GetPath's find-data parameter, laid out sequentially with Unicode strings;
	/// fileName is an inline field of 260 characters. Its fields are private and never read here.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct FindData
	{
		private uint attributes;

		private System.Runtime.InteropServices.ComTypes.FILETIME creationTime;

		private System.Runtime.InteropServices.ComTypes.FILETIME lastAccessTime;

		private System.Runtime.InteropServices.ComTypes.FILETIME lastWriteTime;

		private uint fileSizeHigh;

		private uint fileSizeLow;

		private uint reserved0;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		private string fileName;
	}

	/// <summary>
	/// Calls bind by vtable slot, not by name, so member order must match the COM interface
	/// exactly; adding, removing or reordering a method calls the wrong one. PreserveSig with void
	/// returns means any HRESULT is discarded rather than thrown.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("000214F9-0000-0000-C000-000000000046")]
	public interface IShellLink
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		void GetPath([Out] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, ref FindData pfd, uint fFlags);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void GetIDList(out IntPtr ppidl);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void SetIDList(IntPtr ppidl);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void GetDescription([Out] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void GetWorkingDirectory([Out] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void GetArguments([Out] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void GetHotkey(out ushort pwHotkey);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void SetHotkey(ushort wHotkey);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void GetShowCmd(out int piShowCmd);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void SetShowCmd(int iShowCmd);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void GetIconLocation([Out] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void Resolve(IntPtr hwnd, uint fFlags);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
	}

	/// <summary>
	/// ComImport class with no members: new creates the COM object for its class id, and casting
	/// that object to an interface queries for the interface.
	/// </summary>
	[Guid("00021401-0000-0000-C000-000000000046")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport]
	private class ShellLinkObject
	{
	}

	public ShortcutWriter()
	{
		this.shell_link_object = new ShortcutWriter.ShellLinkObject();
		this.link_object = (ShortcutWriter.IShellLink)this.shell_link_object;
		// Every instance starts with this description until SetDescription replaces it.
		this.link_object.SetDescription("Shortcut Amethyst.exe Create by BrareFen");
	}

	/// <summary>
	/// Releases the COM reference only when Dispose was not called, since Dispose suppresses
	/// finalization.
	/// </summary>
	~ShortcutWriter()
	{
		Marshal.ReleaseComObject(this.link_object);
	}

	public void SetWorkingDirectory(string directory)
	{
		// Records the choice so SaveTo keeps this directory instead of the target's folder.
		this.m_workingDirectorySet = true;
		this.link_object.SetWorkingDirectory(directory);
	}

	public string GetWorkingDirectory()
	{
		// The buffer's maximum capacity, 260, is passed as the character count; every getter here
		// uses the same size.
		StringBuilder builder = new StringBuilder(260, 260);
		this.link_object.GetWorkingDirectory(builder, builder.MaxCapacity);
		return builder.ToString();
	}

	public void SetArguments(string arguments)
	{
		this.link_object.SetArguments(arguments);
	}

	public string GetArguments()
	{
		StringBuilder builder = new StringBuilder(260, 260);
		this.link_object.GetArguments(builder, builder.MaxCapacity);
		return builder.ToString();
	}

	public IntPtr GetIdList()
	{
		IntPtr idList = IntPtr.Zero;
		this.link_object.GetIDList(out idList);
		return idList;
	}

	public void SetIdList(IntPtr idList)
	{
		this.link_object.SetIDList(idList);
	}

	public int GetHotkey()
	{
		ushort hotkey = 0;
		this.link_object.GetHotkey(out hotkey);
		return hotkey;
	}

	/// <summary>
	/// The cast keeps the low 16 bits in an unchecked context; e.g. 0x10041 becomes 0x0041.
	/// </summary>
	public void SetHotkey(int hotkey)
	{
		this.link_object.SetHotkey((ushort)hotkey);
	}

	public WindowShowState GetShowCommand()
	{
		int showCommand = 0;
		this.link_object.GetShowCmd(out showCommand);
		return (WindowShowState)showCommand;
	}

	public void SetShowCommand(WindowShowState showCommand)
	{
		this.link_object.SetShowCmd((int)showCommand);
	}

	public void SetDescription(string description)
	{
		this.link_object.SetDescription(description);
	}

	public string GetDescription()
	{
		StringBuilder builder = new StringBuilder(260, 260);
		this.link_object.GetDescription(builder, builder.MaxCapacity);
		return builder.ToString();
	}

	public string GetIconLocation(out int iconIndex)
	{
		StringBuilder builder = new StringBuilder(260, 260);
		this.link_object.GetIconLocation(builder, builder.MaxCapacity, out iconIndex);
		return builder.ToString();
	}

	public void SetIconLocation(string iconPath, int iconIndex)
	{
		this.link_object.SetIconLocation(iconPath, iconIndex);
	}

	/// <summary>
	/// Returns true only when Save completed. Without an earlier SetWorkingDirectory, the folder of
	/// targetPath becomes the working directory; e.g. C:\Tools\app.exe gives C:\Tools.
	/// </summary>
	public bool SaveTo(string targetPath, string linkPath)
	{
		try
		{
			if (!this.m_workingDirectorySet)
			{
				this.link_object.SetWorkingDirectory(Path.GetDirectoryName(targetPath));
			}
			this.link_object.SetPath(targetPath);
			System.Runtime.InteropServices.ComTypes.IPersistFile persistFile = (System.Runtime.InteropServices.ComTypes.IPersistFile)this.link_object;
			// Writes the .lnk file at linkPath. Any exception along the way makes SaveTo return
			// false. persistFile shares link_object's wrapper, which Dispose releases.
			persistFile.Save(linkPath, false);
		}
		catch
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// workingDirectory has three cases: empty uses the target's folder, null leaves it unset, and
	/// any other value is used as given. Any exception makes the method return false.
	/// </summary>
	public static bool CreateShortcut(string targetPath, string linkPath, string description, string workingDirectory)
	{
		try
		{
			ShortcutWriter.ShellLinkObject shellLinkObject = new ShortcutWriter.ShellLinkObject();
			ShortcutWriter.IShellLink shellLink = (ShortcutWriter.IShellLink)shellLinkObject;
			if (workingDirectory == string.Empty)
			{
				shellLink.SetWorkingDirectory(Path.GetDirectoryName(targetPath));
			}
			else if (workingDirectory != null)
			{
				shellLink.SetWorkingDirectory(workingDirectory);
			}
			shellLink.SetPath(targetPath);
			shellLink.SetDescription(description);
			System.Runtime.InteropServices.ComTypes.IPersistFile persistFile = (System.Runtime.InteropServices.ComTypes.IPersistFile)shellLink;
			persistFile.Save(linkPath, false);
			Marshal.ReleaseComObject(persistFile);
			Marshal.ReleaseComObject(shellLink);
		}
		catch
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Releases the link object and suppresses the finalizer; later calls on this instance fail.
	/// </summary>
	public void Dispose()
	{
		Marshal.ReleaseComObject(this.link_object);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Holds the same COM object that link_object refers to through the interface.
	/// </summary>
	private ShortcutWriter.ShellLinkObject shell_link_object;

	private ShortcutWriter.IShellLink link_object;

	private bool m_workingDirectorySet;
}
