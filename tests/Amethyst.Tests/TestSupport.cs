using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The program's classes share static state (AppHost.Manager) and forms, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Answers every message box shown while it lives, on the thread's own message loop, and records
/// the captions.
/// </summary>
internal sealed class MessageBoxes : IDisposable
{
    public readonly List<string> Captions = new List<string>();
    readonly Timer timer = new Timer();

    public MessageBoxes(DialogResult answer) {
        timer.Interval = 50;
        timer.Tick += delegate {
            foreach (Form form in Application.OpenForms) {
                if (form.GetType().Name == "MessageBoxForm" && form.Visible) {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    Captions.Add(form.Text + ": " + (text == null ? "" : text.GetValue(form)));
                    form.DialogResult = answer;
                    break;
                }
            }
        };
        timer.Start();
    }

    public void Dispose() {
        timer.Stop();
        timer.Dispose();
    }
}

/// <summary>
/// A temporary working folder holding the config file, set up and loaded the way AppHost_Load does.
/// </summary>
internal sealed class TestHost : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "amethyst-" + Guid.NewGuid().ToString("N"));
    public readonly AppHost Host = new AppHost();
    readonly string oldDirectory = Environment.CurrentDirectory;

    public TestHost(string config) {
        Directory.CreateDirectory(Folder);
        Environment.CurrentDirectory = Folder;
        if (config != null) {
            File.WriteAllText("Amethyst.cfg", config);
        }
    }

    /// <summary>
    /// Makes the controller and loads the config file as AppHost_Load does, without the hook.
    /// </summary>
    public bool Load() {
        Host.Controller = new TileController(Host, new PopupTip());
        AppHost.Manager = new OptionsStore(Host.Controller, Host);
        return AppHost.Manager.Load("Amethyst.cfg");
    }

    /// <summary>
    /// A file in the folder that exists, so it has an icon.
    /// </summary>
    public string MakeFile(string name) {
        string path = Path.Combine(Folder, name);
        File.WriteAllText(path, "#!/bin/sh\n");
        return path;
    }

    public static object Get(object target, string field) {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    public static object Call(object target, string method, params object[] arguments) {
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, arguments);
    }

    public void Dispose() {
        Environment.CurrentDirectory = oldDirectory;
        Host.Dispose();
        Directory.Delete(Folder, true);
    }
}
