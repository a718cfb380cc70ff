/*
 * Asks the Windows shell for a file's large or small icon through SHGetFileInfo and returns it as
 * a managed Icon, or null when the call returns zero. Both public methods fill a fresh
 * ShellFileInfo and hand its icon handle to TakeIcon, which copies the icon and then destroys the
 * shell's handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

public sealed class FileIconHelper
{
    private const uint SHGFI_ICON = 0x100;
    /// <summary>
    /// Zero, so OR-ing it in leaves only SHGFI_ICON set and the shell's default large size is used.
    /// </summary>
    private const uint SHGFI_LARGEICON = 0x0;
    private const uint SHGFI_SMALLICON = 0x1;

    [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
    static extern IntPtr SHGetFileInfo(
        string pszPath,
        uint dwFileAttributes,
        ref ShellFileInfo psfi,
        uint cbFileInfo,
        uint uFlags);

    [DllImport("user32.dll")]
    static extern bool DestroyIcon(IntPtr hIcon);

    /// <summary>
    /// The shell's icon handle is the caller's to destroy, so a copy is returned.
    /// </summary>
    static Icon TakeIcon(IntPtr handle)
    {
        // Clone before DestroyIcon, because an Icon from FromHandle does not own the handle and
        // would otherwise be left pointing at a destroyed icon.
        Icon icon = (Icon)System.Drawing.Icon.FromHandle(handle).Clone();
        DestroyIcon(handle);
        return icon;
    }

    public static Icon GetFileIcon(string path)
    {
        ShellFileInfo shfilesinfo = new ShellFileInfo();
        // The struct's marshalled size goes in as cbFileInfo, so the fixed string lengths below
        // must match the native layout.
        IntPtr result = SHGetFileInfo(path, 0, ref shfilesinfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(shfilesinfo), SHGFI_ICON | SHGFI_LARGEICON);
        if (result != IntPtr.Zero)
        {
            return TakeIcon(shfilesinfo.IconHandle);
        }

        return null;
    }

    public static Icon GetSmallFileIcon(string path)
    {
        ShellFileInfo shfilesinfo = new ShellFileInfo();
        IntPtr result = SHGetFileInfo(path, 0, ref shfilesinfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(shfilesinfo), SHGFI_ICON | SHGFI_SMALLICON);
        if (result != IntPtr.Zero)
        {
            return TakeIcon(shfilesinfo.IconHandle);
        }

        return null;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct ShellFileInfo
    {
        public IntPtr IconHandle;
        public IntPtr IconIndex;
        public uint Attributes;
        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
        public string DisplayName;
        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 80)]
        public string TypeName;
    };
}
