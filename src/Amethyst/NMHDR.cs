/*
 * Managed layout of the Win32 header read from a WM_NOTIFY message's lParam.
 */
using System;

namespace Amethyst
{
    public struct NMHDR
    {
        public IntPtr hwndFrom;
        public IntPtr idFrom;
        public int code;
    }
}
