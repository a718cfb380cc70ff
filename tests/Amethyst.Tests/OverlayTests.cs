/*
 * Tests cover the keyboard hook and AppHost's chord handling. The first installs a HookManager,
 * sends Ctrl+Alt+K with xdotool, and pumps messages until six events arrive, checking their order
 * and that they run on the installing thread. The second writes a config with nested tiles and
 * feeds key events straight to AppHost's handlers by name. After each step it reads which tiles
 * are visible and which one is active. Pump is the shared wait for asynchronous results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The hotkey: the hook seeing the display's keys, and AppHost's chord handling walking the
/// tiles and launching.
/// </summary>
public class OverlayTests
{
    /// <summary>
    /// Returns once done holds or five seconds pass. It doesn't fail on timeout; the asserts after
    /// it do.
    /// </summary>
    static void Pump(Func<bool> done) {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.ElapsedMilliseconds < 5000) {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void HookSeesTheDisplaysKeysOnTheInstallingThread() {
        // The synchronization context is set for this thread. The expected list has no "elsewhere"
        // suffix, so every event must arrive on the thread that installed the hook.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        List<string> seen = new List<string>();
        int thread = Thread.CurrentThread.ManagedThreadId;
        HookManager hook = new HookManager();
        hook.AddKeyDownHandler(delegate(Keys key, ref bool handled) {
            seen.Add("down " + key + (Thread.CurrentThread.ManagedThreadId == thread ? "" : " elsewhere"));
        });
        hook.AddKeyUpHandler(delegate(Keys key, ref bool handled) {
            seen.Add("up " + key + (Thread.CurrentThread.ManagedThreadId == thread ? "" : " elsewhere"));
        });
        hook.Install();
        try {
            Process.Start("xdotool", "key ctrl+alt+k").WaitForExit();
            Pump(delegate { return seen.Count >= 6; });
        }
        finally {
            hook.Uninstall();
        }
        // All downs come before all ups, in the order xdotool sends them, using left-hand key
        // names.
        Assert.Equal(new string[] { "down LControlKey", "down LMenu", "down K", "up LControlKey", "up LMenu", "up K" }, seen.ToArray());
    }

    /// <summary>
    /// Passes the key and a false handled flag to the handler named as a string. Any value the
    /// handler writes back isn't read.
    /// </summary>
    static void Key(AppHost host, string handler, Keys key) {
        bool handled = false;
        object[] arguments = new object[] { key, handled };
        TestHost.Call(host, handler, arguments);
    }

    static void Press(AppHost host, params Keys[] keys) {
        foreach (Keys key in keys) {
            Key(host, "AppHost_KeyDown", key);
        }
    }

    static void Release(AppHost host, params Keys[] keys) {
        foreach (Keys key in keys) {
            Key(host, "AppHost_KeyUp", key);
        }
    }

    /// <summary>
    /// Builds "active: visible names" in AllNodes order, e.g. "Alpha: Amethyst Alpha Gamma". With
    /// nothing visible, the part after ": " is empty.
    /// </summary>
    static string Shown(TileController controller) {
        string shown = "";
        foreach (TileNode node in controller.AllNodes) {
            if (node.Form.Visible) {
                shown += node.DisplayName + " ";
            }
        }
        return controller.ActiveNode.DisplayName + ": " + shown.Trim();
    }

    [Fact]
    public void TheChordWalksTheTilesAndLaunches() {
        using (TestHost test = new TestHost(null)) {
            string log = Path.Combine(test.Folder, "launched.txt");
            string alpha = test.MakeFile("alpha.sh");
            string gamma = test.MakeFile("gamma.sh");
            string beta = test.MakeFile("beta.sh");
            File.WriteAllText(alpha, "#!/bin/sh\necho \"alpha $*\" > " + log + "\n");
            Process.Start("chmod", "+x " + alpha).WaitForExit();
            // Alpha and Beta are the root's children, with Gamma nested inside Alpha's state.
            // Alpha also carries an -x argument, launched later by pressing X on it.
            File.WriteAllText("Amethyst.cfg", ConfigTests.Config(
                ConfigTests.State(0, 1, alpha, "<Shortcut>Alpha</Shortcut><Argument key=\"88\">-x</Argument>" + ConfigTests.State(1, 2, gamma, "<Shortcut>Gamma</Shortcut>")) +
                ConfigTests.State(3, 3, beta, "<Shortcut>Beta</Shortcut>")));
            test.Host.Show();
            TileController controller = test.Host.Controller;

            // Ctrl and K alone show nothing. Adding Alt completes the chord and shows the root
            // with its filled children.
            Press(test.Host, Keys.LControlKey, Keys.K);
            Assert.Equal("Amethyst: ", Shown(controller));
            Press(test.Host, Keys.LMenu);
            Assert.Equal("Amethyst: Amethyst Alpha Beta", Shown(controller));

            Press(test.Host, Keys.Up);
            Assert.Equal("Alpha: Amethyst Alpha Gamma", Shown(controller));
            // A repeated Up without a release leaves the state unchanged.
            Press(test.Host, Keys.Up);
            Assert.Equal("Alpha: Amethyst Alpha Gamma", Shown(controller));
            Release(test.Host, Keys.Up);
            // Left from Alpha reaches Gamma, Right returns to Alpha, and Down returns to the root,
            // with each arrow released before the next.
            Press(test.Host, Keys.Left);
            Assert.Equal("Gamma: Amethyst Alpha Gamma", Shown(controller));
            Release(test.Host, Keys.Left);
            Press(test.Host, Keys.Right);
            Assert.Equal("Alpha: Amethyst Alpha Gamma", Shown(controller));
            Release(test.Host, Keys.Right);
            Press(test.Host, Keys.Down);
            Assert.Equal("Amethyst: Amethyst Alpha Beta", Shown(controller));
            Release(test.Host, Keys.Down);

            // Releasing a chord key ends the selection (closeOnRelease is on).
            Release(test.Host, Keys.K);
            Assert.Equal("Amethyst: ", Shown(controller));

            Release(test.Host, Keys.LControlKey, Keys.LMenu);
            // The chord, then Up and X, launches alpha.sh with -x. The script writes its arguments
            // to the log, and the overlay is hidden again.
            Press(test.Host, Keys.LControlKey, Keys.LMenu, Keys.K, Keys.Up, Keys.X);
            Pump(delegate { return File.Exists(log); });
            Assert.Equal("alpha -x\n", File.ReadAllText(log));
            Assert.Equal("Amethyst: ", Shown(controller));

            // A tile whose program is gone shows a message, and the program goes on.
            File.Delete(beta);
            // Keys still held from the last chord are released first, so the next press starts a
            // fresh chord.
            Release(test.Host, Keys.X, Keys.Up, Keys.K, Keys.LControlKey, Keys.LMenu);
            using (MessageBoxes boxes = new MessageBoxes(DialogResult.OK)) {
                Press(test.Host, Keys.LControlKey, Keys.LMenu, Keys.K, Keys.Right, Keys.Return);
                Pump(delegate { return boxes.Captions.Count > 0; });
                Assert.Single(boxes.Captions);
                // The caption starts with this prefix, then the missing path, then a newline.
                Assert.StartsWith("提示: " + beta + "\n", boxes.Captions[0]);
            }
            test.Host.Close();
        }
    }
}
