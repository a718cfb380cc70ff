/*
 * Describes the hotkey chord that opens the overlay and tests a set of held keys against it. Modes
 * 0 to 4 are fixed chords with fixed key counts; any other mode, which Configure sets as 5, uses
 * the three modifier flags plus one main key. The required key count is recomputed when the mode
 * or flags change, and the host reads it to tell a bare chord from a chord plus an extra key.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Xml;
using System.Windows.Forms;

public sealed class KeyMap
{
	public KeyMap(int index)
	{
		this.SetMode(index);
	}

	public int GetRequiredKeyCount()
	{
		return this.requiredKeyCount;
	}

	/// <summary>
	/// For a custom mode the count comes from the flags already stored, so they must be set before
	/// this call; Configure stores them and then recomputes. Example: Ctrl and Alt required gives 1
	/// + 1 + 1 = 3.
	/// </summary>
	public void SetMode(int index)
	{
		this.mode = index;
		switch (index)
		{
		case 0:
			this.requiredKeyCount = 2;
			break;
		case 1:
			this.requiredKeyCount = 3;
			break;
		case 2:
			this.requiredKeyCount = 2;
			break;
		case 3:
			this.requiredKeyCount = 3;
			break;
		case 4:
			this.requiredKeyCount = 3;
			break;
		default:
			this.requiredKeyCount = 1;
			if (this.requiresControl)
			{
				this.requiredKeyCount++;
			}
			if (this.requiresShift)
			{
				this.requiredKeyCount++;
			}
			if (this.requiresAlt)
			{
				this.requiredKeyCount++;
			}
			break;
		}
	}

	public void Configure(bool ctrl, bool shift, bool alt, Keys key)
	{
		this.mode = 5;
		this.requiresControl = ctrl;
		this.requiresShift = shift;
		this.requiresAlt = alt;
		this.key = key;
		this.UpdateRequiredKeyCount();
	}

	private void UpdateRequiredKeyCount()
	{
		switch (this.mode)
		{
		case 0:
			this.requiredKeyCount = 2;
			break;
		case 1:
			this.requiredKeyCount = 3;
			break;
		case 2:
			this.requiredKeyCount = 2;
			break;
		case 3:
			this.requiredKeyCount = 3;
			break;
		case 4:
			this.requiredKeyCount = 3;
			break;
		default:
			this.requiredKeyCount = 1;
			if (this.requiresControl)
			{
				this.requiredKeyCount++;
			}
			if (this.requiresShift)
			{
				this.requiredKeyCount++;
			}
			if (this.requiresAlt)
			{
				this.requiredKeyCount++;
			}
			break;
		}
	}

	private bool ContainsKey(Dictionary<Keys, bool> pressedKeys, Keys key)
	{
		return pressedKeys.ContainsKey(key);
	}

	/// <summary>
	/// A held Ctrl may show up as a side-specific key, the generic ControlKey or the Control
	/// modifier flag; any of the four counts.
	/// </summary>
	private bool ContainsCtrl(Dictionary<Keys, bool> pressedKeys)
	{
		return this.ContainsKey(pressedKeys, Keys.LControlKey) || this.ContainsKey(pressedKeys, Keys.RControlKey) || this.ContainsKey(pressedKeys, Keys.Control) || this.ContainsKey(pressedKeys, Keys.ControlKey);
	}

	private bool ContainsShift(Dictionary<Keys, bool> pressedKeys)
	{
		return this.ContainsKey(pressedKeys, Keys.LShiftKey) || this.ContainsKey(pressedKeys, Keys.RShiftKey) || this.ContainsKey(pressedKeys, Keys.Shift) || this.ContainsKey(pressedKeys, Keys.ShiftKey);
	}

	private bool ContainsAlt(Dictionary<Keys, bool> pressedKeys)
	{
		return this.ContainsKey(pressedKeys, Keys.Alt) || this.ContainsKey(pressedKeys, Keys.LMenu) || this.ContainsKey(pressedKeys, Keys.RMenu);
	}

	/// <summary>
	/// Checks presence only, so extra held keys never prevent a match, which is what lets the host
	/// treat chord plus a letter as a launch. Mode 0 is either Win key plus Tab, 1 Ctrl+Shift+F7, 2
	/// Alt+Tab, 3 Ctrl+Alt+Space, 4 Ctrl+Shift+Space. In custom mode a false flag is not checked,
	/// so a held Shift still matches a Ctrl-only chord.
	/// </summary>
	public bool MatchesChord(Dictionary<Keys, bool> pressedKeys)
	{
		switch (this.mode)
		{
		case 0:
			return (this.ContainsKey(pressedKeys, Keys.LWin) || this.ContainsKey(pressedKeys, Keys.RWin)) && this.ContainsKey(pressedKeys, Keys.Tab);
		case 1:
			return this.ContainsCtrl(pressedKeys) && this.ContainsShift(pressedKeys) && this.ContainsKey(pressedKeys, Keys.F7);
		case 2:
			return this.ContainsAlt(pressedKeys) && this.ContainsKey(pressedKeys, Keys.Tab);
		case 3:
			return this.ContainsCtrl(pressedKeys) && this.ContainsAlt(pressedKeys) && this.ContainsKey(pressedKeys, Keys.Space);
		case 4:
			return this.ContainsCtrl(pressedKeys) && this.ContainsShift(pressedKeys) && this.ContainsKey(pressedKeys, Keys.Space);
		default:
			return (!this.requiresControl || this.ContainsCtrl(pressedKeys)) && (!this.requiresShift || this.ContainsShift(pressedKeys)) && (!this.requiresAlt || this.ContainsAlt(pressedKeys)) && this.ContainsKey(pressedKeys, this.key);
		}
	}

	/// <summary>
	/// Writes mode, the three flags and the key as text under a new WindowsShortcutSettings child
	/// of parent; the key is stored by enum name, which LoadFromXml parses back with Enum.Parse.
	/// </summary>
	public void SaveToXml(XmlDocument xmlFile, XmlElement parent)
	{
		XmlElement settings = xmlFile.CreateElement("WindowsShortcutSettings");
		XmlElement child = xmlFile.CreateElement("Index");
		child.InnerText = this.mode.ToString();
		settings.AppendChild(child);
		child = xmlFile.CreateElement("RequireCtrl");
		child.InnerText = this.requiresControl.ToString();
		settings.AppendChild(child);
		child = xmlFile.CreateElement("RequireShift");
		child.InnerText = this.requiresShift.ToString();
		settings.AppendChild(child);
		child = xmlFile.CreateElement("RequireAlt");
		child.InnerText = this.requiresAlt.ToString();
		settings.AppendChild(child);
		child = xmlFile.CreateElement("Key");
		child.InnerText = this.key.ToString();
		settings.AppendChild(child);
		parent.AppendChild(settings);
	}

	/// <summary>
	/// Passes 0 and true as the fallback values to OptionsStore's readers. A failure in the first
	/// block shows a message and leaves key unchanged. The key is parsed separately, so a bad or
	/// missing Key element keeps the loaded mode and flags; an absent element throws on InnerText
	/// and lands in the second catch.
	/// </summary>
	public void LoadFromXml(XmlNode node)
	{
		try
		{
			this.mode = OptionsStore.ReadInt(node, "Index", 0);
			this.requiresControl = OptionsStore.ReadBool(node, "RequireCtrl", true);
			this.requiresShift = OptionsStore.ReadBool(node, "RequireShift", true);
			this.requiresAlt = OptionsStore.ReadBool(node, "RequireAlt", true);
			this.UpdateRequiredKeyCount();
		}
		catch
		{
			MessageBox.Show("Config file corrupted, unable to restore window shortcut", "Config file corrupted", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			return;
		}
		try
		{
			this.key = (Keys)Enum.Parse(typeof(Keys), node["Key"].InnerText.Trim());
		}
		catch
		{
			MessageBox.Show("Config file corrupted, unknown error", "Config file corrupted", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	public bool requiresControl;

	public bool requiresShift;

	public bool requiresAlt;

	public Keys key;

	public bool isEnabled;

	public int mode;

	private int requiredKeyCount;
}
