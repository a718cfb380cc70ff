/*
 * Tests drive KeyEditorDialog the way a user would, through its combo box, text box and accept
 * button. The dialog is owned by a real OptionsForm, so accepting writes into that form's key
 * list, and each test reads the list rows back afterwards. MakeForm loads a TestHost, builds the
 * form and resets its list. Submit then picks a key, types a value and clicks OK. In every test
 * Prepare is called before Owner is set and before the dialog is shown. The overload used (mapped
 * names, names plus a key and value, or a lone value) matches add, edit or first-row behaviour in
 * the asserts.
 */
using System.Windows.Forms;
using Xunit;

/// <summary>
/// KeyEditorDialog driven through its controls against a real OptionsForm, whose key list starts
/// with the two fixed rows "&lt;NONE&gt;" and "Edit".
/// </summary>
public class KeyEditorDialogTests
{
    /// <summary>
    /// The test fails at once if the host can't load. ResetKeyList is invoked by name through
    /// TestHost.Call and puts the two fixed rows in place before any test adds keys.
    /// </summary>
    static OptionsForm MakeForm(TestHost test) {
        Assert.True(test.Load());
        OptionsForm form = new OptionsForm(test.Host);
        TestHost.Call(form, "ResetKeyList");
        // Mono's ListView sorts only once it has a handle, and OptionsForm relies on the sort.
        Assert.NotEqual(System.IntPtr.Zero, KeyList(form).Handle);
        return form;
    }

    static ListView KeyList(OptionsForm form) {
        return (ListView)TestHost.Get(form, "keyList");
    }

    /// <summary>
    /// Returns the first direct child of type T, or null. Nested containers are not searched, so
    /// these tests rely on the combo box and text box sitting directly on the dialog.
    /// </summary>
    static T Find<T>(Control parent) where T : Control {
        foreach (Control control in parent.Controls) {
            if (control is T) {
                return (T)control;
            }
        }
        return null;
    }

    /// <summary>
    /// Picks the key by its shown name (null leaves none picked), types the value and presses OK.
    /// </summary>
    static void Submit(KeyEditorDialog dialog, string key, string value) {
        dialog.Show();
        ComboBox keyBox = Find<ComboBox>(dialog);
        // FindStringExact returns -1 when no item matches, so an unknown name also leaves no key
        // picked.
        keyBox.SelectedIndex = key == null ? -1 : keyBox.FindStringExact(key);
        Find<TextBox>(dialog).Text = value;
        // PerformClick runs the accept handler synchronously. DoEvents then processes whatever the
        // click queued before the test inspects the dialog.
        dialog.AcceptButton.PerformClick();
        Application.DoEvents();
    }

    static string[] Row(ListView list, int index) {
        // SubItems[0] is the item's own text, so index 1 is the value column.
        return new string[] { list.Items[index].Text, list.Items[index].SubItems[1].Text };
    }

    [Fact]
    public void AddingAKeyAddsItsRow() {
        using (TestHost test = new TestHost(null))
        using (OptionsForm form = MakeForm(test))
        using (KeyEditorDialog dialog = new KeyEditorDialog()) {
            dialog.Prepare(new string[0]);
            dialog.Owner = form;
            Submit(dialog, "A", "alpha");

            ListView list = KeyList(form);
            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            // There are two fixed rows plus the new one. "A" lands at index 1, between "<NONE>"
            // and "Edit", which moves to index 2.
            Assert.Equal(3, list.Items.Count);
            Assert.Equal(new string[] { "A", "alpha" }, Row(list, 1));
            Assert.Equal("Edit", list.Items[2].Text);
        }
    }

    /// <summary>
    /// Keeping "A" rewrites row 1 in place. Renaming to "C" replaces the "A" row, and "C" then
    /// follows "B", so the expected indexes swap. In both cases the count stays at four: the two
    /// fixed rows plus two keys.
    /// </summary>
    [Theory]
    [InlineData("A", "again")]
    [InlineData("C", "gamma")]
    public void EditingAKeyChangesItsRow(string key, string value) {
        using (TestHost test = new TestHost(null))
        using (OptionsForm form = MakeForm(test))
        using (KeyEditorDialog dialog = new KeyEditorDialog()) {
            ListView list = KeyList(form);
            form.AddKeyItem(Keys.A, "alpha");
            form.AddKeyItem(Keys.B, "beta");
            // The selected row is the one the edit replaces, as the "C" case shows by removing
            // "A".
            list.Items[1].Selected = true;

            // The mapped names go in first and the key/value pair second. The asserts after Show
            // confirm that the pair fills the controls.
            dialog.Prepare(new string[] { "A", "B" });
            dialog.Prepare("A", "alpha");
            dialog.Owner = form;
            dialog.Show();
            Assert.Equal("A", Find<ComboBox>(dialog).Text);
            Assert.Equal("alpha", Find<TextBox>(dialog).Text);

            Submit(dialog, key, value);

            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            Assert.Equal(4, list.Items.Count);
            Assert.Equal(new string[] { key, value }, Row(list, key == "A" ? 1 : 2));
            Assert.Equal(new string[] { "B", "beta" }, Row(list, key == "A" ? 2 : 1));
        }
    }

    /// <summary>
    /// Both cases are refused: re-adding a key that already has a row, and accepting with no key
    /// picked. Each produces exactly one message box captioned "Amethyst: …", keeps the dialog open
    /// with DialogResult None, and leaves the list as it was.
    /// </summary>
    [Theory]
    [InlineData("A")]
    [InlineData(null)]
    public void MappedOrMissingKeyIsRefused(string key) {
        using (TestHost test = new TestHost(null))
        using (OptionsForm form = MakeForm(test))
        using (KeyEditorDialog dialog = new KeyEditorDialog())
        using (MessageBoxes boxes = new MessageBoxes(DialogResult.OK)) {
            ListView list = KeyList(form);
            form.AddKeyItem(Keys.A, "alpha");

            dialog.Prepare(new string[] { "A" });
            dialog.Owner = form;
            Submit(dialog, key, "other");

            Assert.Single(boxes.Captions);
            Assert.StartsWith("Amethyst: ", boxes.Captions[0]);
            Assert.True(dialog.Visible);
            Assert.Equal(DialogResult.None, dialog.DialogResult);
            Assert.Equal(3, list.Items.Count);
            Assert.Equal(new string[] { "A", "alpha" }, Row(list, 1));
        }
    }

    /// <summary>
    /// With "B" selected and prepared, choosing "A", which already has its own row, is refused the
    /// same way, and neither row changes.
    /// </summary>
    [Fact]
    public void EditingAnotherKeyIntoAMappedOneIsRefused() {
        using (TestHost test = new TestHost(null))
        using (OptionsForm form = MakeForm(test))
        using (KeyEditorDialog dialog = new KeyEditorDialog())
        using (MessageBoxes boxes = new MessageBoxes(DialogResult.OK)) {
            ListView list = KeyList(form);
            form.AddKeyItem(Keys.A, "alpha");
            form.AddKeyItem(Keys.B, "beta");
            list.Items[2].Selected = true;

            dialog.Prepare(new string[] { "A", "B" });
            dialog.Prepare("B", "beta");
            dialog.Owner = form;
            Submit(dialog, "A", "other");

            Assert.Single(boxes.Captions);
            Assert.True(dialog.Visible);
            Assert.Equal(new string[] { "A", "alpha" }, Row(list, 1));
            Assert.Equal(new string[] { "B", "beta" }, Row(list, 2));
        }
    }

    /// <summary>
    /// With only a value prepared, the combo box is disabled and accepting writes the value into
    /// row 0 without adding a row.
    /// </summary>
    [Fact]
    public void FirstRowValueIsSet() {
        using (TestHost test = new TestHost(null))
        using (OptionsForm form = MakeForm(test)) {
            ListView list = KeyList(form);

            using (KeyEditorDialog dialog = new KeyEditorDialog()) {
                dialog.Prepare("old");
                dialog.Owner = form;
                dialog.Show();
                Assert.False(Find<ComboBox>(dialog).Enabled);
                Assert.Equal("old", Find<TextBox>(dialog).Text);

                // SelectedIndex can still be set in code on a disabled combo box, so Submit can
                // pick "<NONE>".
                Submit(dialog, "<NONE>", "none");
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            }

            // These checks run after the dialog is disposed. The list still holds only the two
            // fixed rows, and the first one now carries the new value.
            Assert.Equal(2, list.Items.Count);
            Assert.Equal(new string[] { "<NONE>", "none" }, Row(list, 0));
        }
    }

    [Fact]
    public void ShowKeyEditorAddsThroughTheModalDialog() {
        using (TestHost test = new TestHost(null))
        using (OptionsForm form = MakeForm(test))
        using (Timer timer = new Timer()) {
            // ShowDialog blocks, so the dialog is filled in from a tick of its own message loop.
            timer.Interval = 50;
            timer.Tick += delegate {
                // Application.OpenForms includes the dialog opened by ShowDialog. The timer is
                // stopped before the click so that a later tick can't act on the dialog again.
                foreach (Form open in Application.OpenForms) {
                    KeyEditorDialog dialog = open as KeyEditorDialog;
                    if (dialog != null && dialog.Visible) {
                        timer.Stop();
                        ComboBox keyBox = Find<ComboBox>(dialog);
                        keyBox.SelectedIndex = keyBox.FindStringExact("Z");
                        Find<TextBox>(dialog).Text = "zeta";
                        dialog.AcceptButton.PerformClick();
                        break;
                    }
                }
            };
            timer.Start();
            // This call returns only after the dialog closes, so the row asserted below was
            // written by the tick's click.
            TestHost.Call(form, "ShowKeyEditor");

            Assert.Equal(new string[] { "Z", "zeta" }, Row(KeyList(form), 1));
        }
    }
}
