using System;
using System.Windows.Forms;
using Amethyst;

/// <summary>
/// This listview swallows the header's begin-track notifications, so the
/// user cannot resize its columns.
/// </summary>
public sealed class SuppressingListView : ListView {
    private const int   WM_NOTIFY           = 0x004E;
    private const int   HDN_BEGINTRACKA     = -306;
    private const int   HDN_BEGINTRACKW     = -326;

    /// <summary>
    /// SuppressingListView
    /// </summary>
    public SuppressingListView() {}

    /// <summary>
    /// Answering the header's begin-track notification with a nonzero result cancels the drag, so
    /// columns keep their widths.
    /// </summary>
    protected override void WndProc(ref Message m) {
        bool callBase = true;

        if (WM_NOTIFY == m.Msg) {
            NMHDR hdr = (NMHDR)m.GetLParam(typeof(NMHDR));
            switch (hdr.code) {
                // Both the ANSI and the Unicode variants are caught, because the header may send
                // either one.
                case HDN_BEGINTRACKW:
                case HDN_BEGINTRACKA:
                    m.Result = (IntPtr)1;
                    callBase = false;
                    break;
            }
        }

        // Every other message, including other WM_NOTIFY codes, goes to the normal ListView
        // handling.
        if (callBase) { base.WndProc (ref m); }
    }
}
