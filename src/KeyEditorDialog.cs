using System;
using System.Windows.Forms;

// SKELETON - to be replaced
public sealed class KeyEditorDialog : Form
{
	public void he(string[] usedKeys) { throw new NotImplementedException(); }
	public void he(string value) { throw new NotImplementedException(); }
	public void he(string key, string value) { throw new NotImplementedException(); }
}
