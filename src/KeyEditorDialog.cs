using System;
using System.Windows.Forms;

/// <summary>
/// Modal dialog behind OptionsForm.ShowKeyEditor. It adds a key with its argument, edits a
/// mapped key and its argument, or edits only the argument of the fixed "&lt;NONE&gt;" row.
/// On OK the result goes to the owning OptionsForm, so Owner must be set before ShowDialog.
/// </summary>
public sealed class KeyEditorDialog : Form {
    string[] usedKeys;
    // The key name of the row being edited, or null when adding a key or editing row 0.
    string editedKey = null;
    bool editingFirstRow = false;

    public KeyEditorDialog() {
        InitializeComponent();
        FillKeyList();
    }

    /// <summary>
    /// AppHost launches only on letter keys, so the list offers A to Z.
    /// </summary>
    void FillKeyList() {
        for (Keys key = Keys.A; key <= Keys.Z; key++) {
            keyCombo.Items.Add(key);
        }
    }

    /// <summary>
    /// Prepares the dialog to add a key. ShowKeyEditor also calls this before editing a mapped
    /// key, to pass the keys already in use.
    /// </summary>
    /// <param name="usedKeys">The names of the keys already mapped, such as "A".</param>
    public void Prepare(string[] usedKeys) {
        this.usedKeys = usedKeys;
        Text = "Add Key";
        ActiveControl = keyCombo;
    }

    /// <summary>
    /// Prepares the dialog to edit the value of row 0, the entry used when no key is pressed.
    /// The key cannot be changed.
    /// </summary>
    /// <param name="value">The current value of row 0.</param>
    public void Prepare(string value) {
        editingFirstRow = true;

        Text = "Edit Key";
        keyCombo.Items.Clear();
        keyCombo.Items.Add("<NONE>");
        keyCombo.SelectedIndex = 0;
        keyCombo.Enabled = false;
        valueBox.Text = value;
        ActiveControl = valueBox;
    }

    /// <summary>
    /// Prepares the dialog to edit a mapped key. The key may stay the same or change to one that
    /// is not mapped yet.
    /// </summary>
    /// <param name="key">The name of the key being edited.</param>
    /// <param name="value">The current value of that key.</param>
    public void Prepare(string key, string value) {
        editedKey = key;

        Text = "Edit Key";
        keyCombo.SelectedIndex = keyCombo.FindStringExact(key);
        valueBox.Text = value;
        ActiveControl = valueBox;
    }

    bool IsKeyUsed(string key) {
        foreach (string used in usedKeys) {
            if (used == key) {
                return true;
            }
        }

        return false;
    }

    void OnOkClick(object sender, EventArgs e) {
        OptionsForm options = (OptionsForm)Owner;

        if (editingFirstRow) {
            options.SetFirstKeyValue(valueBox.Text);
        }
        else {
            if (keyCombo.SelectedIndex == -1) {
                MessageBox.Show("You must select a key.", "Amethyst", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            Keys key = (Keys)keyCombo.SelectedItem;
            string name = key.ToString();

            if (name != editedKey && IsKeyUsed(name)) {
                MessageBox.Show("The key " + name + " is already mapped. Please select another key.", "Amethyst", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (editedKey == null) {
                options.AddKeyItem(key, valueBox.Text);
            }
            else {
                options.UpdateKeyItem(key, valueBox.Text);
            }
        }

        DialogResult = DialogResult.OK;
    }

    void InitializeComponent() {
        this.keyLabel = new System.Windows.Forms.Label();
        this.keyCombo = new System.Windows.Forms.ComboBox();
        this.valueLabel = new System.Windows.Forms.Label();
        this.valueBox = new System.Windows.Forms.TextBox();
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // keyLabel
        // 
        this.keyLabel.AutoSize = true;
        this.keyLabel.Location = new System.Drawing.Point(12, 15);
        this.keyLabel.Name = "keyLabel";
        this.keyLabel.Size = new System.Drawing.Size(29, 12);
        this.keyLabel.TabIndex = 0;
        this.keyLabel.Text = "Key:";
        // 
        // keyCombo
        // 
        this.keyCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.keyCombo.FormattingEnabled = true;
        this.keyCombo.Location = new System.Drawing.Point(80, 12);
        this.keyCombo.MaxDropDownItems = 13;
        this.keyCombo.Name = "keyCombo";
        this.keyCombo.Size = new System.Drawing.Size(80, 20);
        this.keyCombo.TabIndex = 1;
        // 
        // valueLabel
        // 
        this.valueLabel.AutoSize = true;
        this.valueLabel.Location = new System.Drawing.Point(12, 43);
        this.valueLabel.Name = "valueLabel";
        this.valueLabel.Size = new System.Drawing.Size(59, 12);
        this.valueLabel.TabIndex = 2;
        this.valueLabel.Text = "Argument:";
        // 
        // valueBox
        // 
        this.valueBox.Location = new System.Drawing.Point(80, 40);
        this.valueBox.Name = "valueBox";
        this.valueBox.Size = new System.Drawing.Size(206, 19);
        this.valueBox.TabIndex = 3;
        // 
        // okButton
        // 
        this.okButton.Location = new System.Drawing.Point(130, 72);
        this.okButton.Name = "okButton";
        this.okButton.Size = new System.Drawing.Size(75, 23);
        this.okButton.TabIndex = 4;
        this.okButton.Text = "OK";
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.OnOkClick);
        // 
        // cancelButton
        // 
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(211, 72);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new System.Drawing.Size(75, 23);
        this.cancelButton.TabIndex = 5;
        this.cancelButton.Text = "Cancel";
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // KeyEditorDialog
        // 
        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new System.Drawing.Size(298, 107);
        this.Controls.Add(this.keyLabel);
        this.Controls.Add(this.keyCombo);
        this.Controls.Add(this.valueLabel);
        this.Controls.Add(this.valueBox);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "KeyEditorDialog";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Add Key";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    System.Windows.Forms.Label keyLabel;
    System.Windows.Forms.ComboBox keyCombo;
    System.Windows.Forms.Label valueLabel;
    System.Windows.Forms.TextBox valueBox;
    System.Windows.Forms.Button okButton;
    System.Windows.Forms.Button cancelButton;
}
