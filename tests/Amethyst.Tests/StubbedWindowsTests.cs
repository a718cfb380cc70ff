/*
 * Tests exercise MultimediaTimer, FileIconHelper and ShortcutWriter through their public results
 * only. Timing checks use wide ranges and sleeps rather than exact counts.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;

/// <summary>
/// The program's classes that call Windows DLLs (stand-ins under stubs/ here).
/// </summary>
public class StubbedWindowsTests
{
    [Fact]
    public void MultimediaTimerTicksUntilStopped() {
        using (MultimediaTimer timer = new MultimediaTimer()) {
            int ticks = 0;
            // At 16 ms over 300 ms, about 18 ticks are expected. The 5 to 30 range allows for
            // scheduling delays.
            timer.SetInterval(16);
            timer.AddElapsedHandler(delegate { Interlocked.Increment(ref ticks); });
            timer.Start();
            Thread.Sleep(300);
            timer.Stop();
            // This snapshot is taken at Stop. The 100 ms wait then shows that no tick arrives
            // afterward.
            int stopped = ticks;
            Thread.Sleep(100);

            Assert.InRange(stopped, 5, 30);
            Assert.Equal(stopped, ticks);
            Assert.False(timer.IsRunning());

            // With auto-reset off, Start gives exactly one tick, and the timer then reports not
            // running.
            timer.SetAutoReset(false);
            timer.Start();
            Thread.Sleep(100);
            Assert.Equal(stopped + 1, ticks);
            Assert.False(timer.IsRunning());
        }
    }

    [Fact]
    public void FileIconHelperGivesIconsForExistingFilesOnly() {
        string path = Path.GetTempFileName();
        try {
            // Large icons come out at 32 by 32 and small ones at 16 by 16. A missing path gives
            // null rather than throwing.
            using (Icon large = FileIconHelper.GetFileIcon(path))
            using (Icon small = FileIconHelper.GetSmallFileIcon(path)) {
                Assert.Equal(new Size(32, 32), large.ToBitmap().Size);
                Assert.Equal(new Size(16, 16), small.ToBitmap().Size);
            }
            Assert.Null(FileIconHelper.GetFileIcon(path + ".missing"));
        }
        finally {
            File.Delete(path);
        }
    }

    [Fact]
    public void CreateShortcutWritesTheLink() {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try {
            string link = Path.Combine(folder, "Amethyst.lnk");
            Assert.True(ShortcutWriter.CreateShortcut("/opt/tools/app.exe", link, "Mod Creator", string.Empty));
            string text = File.ReadAllText(link);
            Assert.Contains("/opt/tools/app.exe", text);
            Assert.Contains("Mod Creator", text);
            // Once the target path is removed, "/opt/tools" must still appear, so an empty working
            // directory falls back to the target's folder.
            Assert.Contains("/opt/tools", text.Replace("/opt/tools/app.exe", ""));

            // A link inside a folder that doesn't exist returns false instead of throwing.
            Assert.False(ShortcutWriter.CreateShortcut("/opt/tools/app.exe", Path.Combine(folder, "missing", "x.lnk"), "", ""));

            // A given working directory is written instead of the target's folder.
            Assert.True(ShortcutWriter.CreateShortcut("/opt/tools/app.exe", link, "Mod Creator", "/srv/work"));
            Assert.Contains("/srv/work", File.ReadAllText(link));
        }
        finally {
            Directory.Delete(folder, true);
        }
    }
}
