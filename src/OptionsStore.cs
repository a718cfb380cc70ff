/*
 * Reads and writes the settings profile as XML: a root element holding a Preferences element and a
 * States element. Preferences holds seven flag and number settings plus the key map. States holds
 * a tree of State elements. Load parses the file, and if the file cannot be read it writes a
 * default profile with fillProfile and loads that instead. Loading rebuilds the tile tree on the
 * shared TileController: first a centred root node, then one TileNode per State, each put in its
 * parent's Children slot chosen by its status attribute. Save walks the same tree from RootNode
 * and writes it back in the shape loadState reads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;

/*!
	\brief 处理配置文件的对象指针
*/
public sealed class OptionsStore
{
    private TileController m_controller;
    private AppHost m_owner;

    public OptionsStore(TileController controller, AppHost owner)
    {
        m_controller = controller;
        m_owner      = owner;
    }

    #region 静态变量
    /// <summary>
    /// Border colours indexed by a tile's colour slot. PopupTip reads penColors and brushColors
    /// with the same index, so both tables must keep eight entries in matching order.
    /// </summary>
    public static Color[] penColors = new Color[] {
        Color.FromArgb(0xFF, 0x57, 0x1F, 0x6F),
        Color.FromArgb(0xFF, 0x3E, 0x5F, 0xD7),
        Color.FromArgb(0xFF, 0x68, 0xAC, 0x6F),
        Color.FromArgb(0xFF, 0xFD, 0xD6, 0x53),
        Color.FromArgb(0xFF, 0xD7, 0x98, 0x54),
        Color.FromArgb(0xFF, 0xB1, 0x32, 0x4D),
        Color.FromArgb(0xFF, 0xD7, 0x54, 0xD5),
        Color.FromArgb(0xFF, 0x6B, 0x6B, 0x6B)
    };

    public static Color[] brushColors = new Color[] {
        Color.FromArgb(0xFF, 0xCF, 0xBF, 0xD6),
        Color.FromArgb(0xFF, 0xC8, 0xD3, 0xF8),
        Color.FromArgb(0xFF, 0xD5, 0xEB, 0xD7),
        Color.FromArgb(0xFF, 0xFB, 0xF8, 0xCF),
        Color.FromArgb(0xFF, 0xF8, 0xE5, 0xCF),
        Color.FromArgb(0xFF, 0xEC, 0xC4, 0xCD),
        Color.FromArgb(0xFF, 0xF8, 0xCF, 0xF8),
        Color.FromArgb(0xFF, 0xD5, 0xD5, 0xD5)
    };

    /// <summary>
    /// Eight icons, loaded once when the class is first used.
    /// </summary>
    public static Bitmap[] icons = new Bitmap[] {
        ImageResources.GetBitmap2(),
        ImageResources.GetBitmap3(),
        ImageResources.GetBitmap14(),
        ImageResources.GetBitmap27(),
        ImageResources.GetBitmap18(),
        ImageResources.GetBitmap22(),
        ImageResources.GetBitmap21(),
        ImageResources.GetBitmap13()
    };

    public static Corner[] corners = new Corner[] {
        Corner.BottomRight,
        Corner.BottomLeft,
        Corner.TopLeft,
        Corner.TopRight
    };
    #endregion

    /// <summary>
    /// Enum.Parse accepts a Keys member name or a numeric value and throws ArgumentException for
    /// anything else. The name match is case-sensitive.
    /// </summary>
    public Keys ParseKey(string value)
    {
        return (Keys)Enum.Parse(typeof(Keys), value);
    }

    public bool Load(string file)
    {
        XmlDocument document = new XmlDocument();

        try
        {
            document.Load(file);
        }
        catch
        {
            // A file that is missing or is not well-formed XML is overwritten with the default
            // profile and loaded again. A file that parses but has bad content is not replaced; it
            // fails later, in loadXmlElement.
            fillProfile(file);
            return Load(file);
        }

        return loadXmlElement(document.DocumentElement);
    }

    private bool loadXmlElement(XmlElement profile)
    {
        BlankForm base_panel = new BlankForm();
        base_panel.Owner = m_owner;
        // The root tile sits at half the working area minus 46 on each axis. On a 1920 by 1040
        // working area that gives (1920-46)/2 = 937 and (1040-46)/2 = 497. It is the parent of
        // every top-level state.
        m_controller.ActiveNode = new TileNode(base_panel,
            (System.Windows.Forms.SystemInformation.WorkingArea.Width - 46) / 2,
            (System.Windows.Forms.SystemInformation.WorkingArea.Height - 46) / 2,  
            Corner.Center, 0);
        m_controller.RootNode = m_controller.ActiveNode;
        m_controller.RootNode.DisplayName = "Amethyst";
        m_controller.AllNodes.Add(m_controller.ActiveNode);
        // Each loader's result is ANDed in, so one bad state does not stop the rest from loading,
        // but it makes Load return false.
        bool result = true;

        // A missing Preferences, States or setting element, or a missing attribute, throws a
        // NullReferenceException. The catch below turns it into a single parse-error message and a
        // false result.
        try
        {
            result &= load_Preferences(profile["Preferences"]);

            foreach (XmlNode state in profile["States"].ChildNodes)
            {
                result &= loadState(state, m_controller.ActiveNode);
            }
        }
        catch
        {
            MessageBox.Show(Shortcuts.configure_parse_error, Shortcuts.error_title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        return result;
    }

    private bool load_Preferences(XmlNode item)
    {
        // Each value falls back to its default when the text does not parse. The element names
        // must match those that save_Preferences writes.
        runAtStartup = ReadBool(item, "setting_UseImePrompt", true);
        fillTitleFromPath = ReadBool(item, "setting_UseAlwaysActive", true);
        animate = ReadBool(item, "setting_UseAutoIdentify", true);
        defaultView = ReadInt(item, "setting_Level", 0);
        launchOnRelease = ReadBool(item, "setting_UseVisualCue", true);
        closeOnRelease = ReadBool(item, "setting_UseForceExeResources", true);
        shadow = ReadBool(item, "setting_UseAnimatedResults", true);

        keys.LoadFromXml(item["WindowsShortcutSettings"]);
        return true;
    }

    private bool loadState(XmlNode item, TileNode parentState)
    {
        bool result = true;
        // status is both the child slot and the Corner value, 0 to 3; effect is the colour slot.
        int status = -1, effect = 0;
        string shortcut = string.Empty;
        string location = string.Empty;
        Keys hotkey = Keys.None;
        int keyCode = 0;
        Dictionary<Keys, string> argument = new Dictionary<Keys, string>();

        // A missing status attribute throws here instead of failing TryParse; the catch in
        // loadXmlElement handles it.
        if (!int.TryParse(item.Attributes["status"].Value, out status))
        {
            MessageBox.Show(Shortcuts.configure_status_error, Shortcuts.error_title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        // status indexes parentState.Children and is cast to Corner, so only 0 to 3 are accepted.
        if (status < 0 || 3 < status)
        {
            MessageBox.Show(Shortcuts.configure_status_error, Shortcuts.error_title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        if(!int.TryParse(item.Attributes["effect"].Value, out effect))
        {
            MessageBox.Show(Shortcuts.configure_effect_error, Shortcuts.error_title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        // The effect is 0 to 7, one for each of the eight colour slots.
        if (effect < 0 || 7 < effect)
        {
            MessageBox.Show(Shortcuts.configure_effect_error, Shortcuts.error_title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        // This first pass collects the state's own fields. Nested State elements are read in a
        // second pass, after this node exists, so they can attach to it.
        foreach(XmlNode node in item)
        {
            switch(node.Name)
            {
                case "Location":
                    location = node.InnerText.Trim();
                    break;
                case "Shortcut":
                    shortcut = node.InnerText.Trim();
                    break;
                case "Argument":
                    // hotkey lives outside this loop, so an Argument with no key attribute is
                    // stored under the previous Argument's key, or under Keys.None if there was
                    // none. A non-numeric key also becomes Keys.None, and Save skips that key.
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        switch (attribute.Name)
                        {
                            case "key":
                                if (!int.TryParse(attribute.Value.Trim(), out keyCode))
                                {
                                    keyCode = 0;
                                }
                                hotkey = (Keys)keyCode;
                                break;
                        }
                    }
                    // A later Argument with the same key overwrites the earlier text.
                    argument[hotkey] = node.InnerText.Trim();
                    break;
                case "Keyword":
                    // A Keyword is stored as the Return key's argument; saveState turns that entry
                    // back into a Keyword element.
                    argument[Keys.Return] = node.InnerText.Trim();
                    break;
            }
        }
        if(location == string.Empty)
        {
            MessageBox.Show(Shortcuts.configure_location_error, Shortcuts.error_title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        // Without a Shortcut, the display name comes from the location. An existing file
        // C:\Tools\app.exe gives app, while a location that is not a file is used as it stands.
        if(shortcut == string.Empty)
        {
            if(File.Exists(location))
            {
                shortcut = Path.GetFileNameWithoutExtension(location);
            }
            else
            {
                shortcut = location;
            }
        }

        TileNode state = new TileNode(new ImageForm(), parentState, (Corner)status, effect);
        state.Form.Owner = m_owner;
        state.SetIcon(location);
        state.DisplayName = shortcut;

        // A later sibling with the same status replaces the earlier one in this slot, although
        // both stay in AllNodes.
        parentState.Children[status] = state;
        m_controller.AllNodes.Add(state);
        // The dictionary is copied, so the node does not share the local one.
        state.KeyMap = new Dictionary<Keys, string>(argument);

        foreach(XmlNode node in item)
        {
            if(node.Name == "State")
            {
                result &= loadState(node, state);
            }
        }

        return result;
    }

    public void Save(string file)
    {
        XmlDocument document    = new XmlDocument();
        XmlElement profile      = document.CreateElement("Amethyst");
        XmlDeclaration dec      = document.CreateXmlDeclaration("1.0", "UTF-8", null);
        XmlNode state_node      = document.CreateElement("States");

        document.AppendChild(dec);
        document.AppendChild(profile);

        save_Preferences(document, profile);

        // Only the children of RootNode are written. loadXmlElement rebuilds the root itself, so
        // none of the root's own fields are saved.
        if (m_controller.RootNode != null)
        {
            foreach (TileNode state in m_controller.RootNode.Children)
            {
                if (state != null)
                {
                    saveState(document, state_node, state);
                }
            }
        }

        profile.AppendChild(state_node);
        document.Save(file);
    }

    private void saveState(XmlDocument document, XmlNode parent, TileNode state)
    {
        XmlElement new_node = document.CreateElement("State");
        XmlAttribute attribute_status = document.CreateAttribute("status");
        // Direction and colour slot are written as integers, the form that loadState parses back
        // into status and effect.
        attribute_status.Value = ((int)state.Direction).ToString();
        new_node.Attributes.Append(attribute_status);

        XmlAttribute attribute_effect = document.CreateAttribute("effect");
        attribute_effect.Value = state.GetColorSlot().ToString();
        new_node.Attributes.Append(attribute_effect);

        XmlElement node_shortcut = document.CreateElement("Shortcut");
        node_shortcut.InnerText  = state.DisplayName;
        new_node.AppendChild(node_shortcut);
        XmlElement node_location = document.CreateElement("Location");
        node_location.InnerText  = state.IconPath;
        new_node.AppendChild(node_location);

        XmlElement node_argument;
        // Keys.None entries are skipped. Return is written as a Keyword element, and every other
        // key as an Argument whose key attribute holds the numeric code; for example, Keys.F1 is
        // written as 112.
        foreach(Keys key in state.KeyMap.Keys)
        {
            if (key != Keys.None)
            {
                if (key == Keys.Return)
                {
                    node_argument           = document.CreateElement("Keyword");
                    node_argument.InnerText = state.KeyMap[key];
                    new_node.AppendChild(node_argument);
                }
                else
                {
                    node_argument = document.CreateElement("Argument");
                    attribute_status = document.CreateAttribute("key");
                    attribute_status.Value = ((int)key).ToString();
                    node_argument.Attributes.Append(attribute_status);
                    node_argument.InnerText = state.KeyMap[key];
                    new_node.AppendChild(node_argument);
                }
            }
        }
        parent.AppendChild(new_node);

        // Children are written depth-first inside this State element, matching the nesting that
        // loadState recurses into.
        foreach(TileNode child in state.Children)
        {
            if(child != null)
            {
                saveState(document, new_node, child);
            }
        }
    }

    private void save_Preferences(XmlDocument document, XmlNode profile)
    {
        XmlElement preferences_node = document.CreateElement("Preferences");

        XmlElement node_setting_UseImePrompt = document.CreateElement("setting_UseImePrompt");
        // bool.ToString writes True or False, which bool.TryParse in ReadBool reads back.
        node_setting_UseImePrompt.InnerText = runAtStartup.ToString();
        preferences_node.AppendChild(node_setting_UseImePrompt);

        XmlElement node_setting_UseAlwaysActive = document.CreateElement("setting_UseAlwaysActive");
        node_setting_UseAlwaysActive.InnerText = fillTitleFromPath.ToString();
        preferences_node.AppendChild(node_setting_UseAlwaysActive);

        XmlElement node_setting_UseAutoIdentify = document.CreateElement("setting_UseAutoIdentify");
        node_setting_UseAutoIdentify.InnerText = animate.ToString();
        preferences_node.AppendChild(node_setting_UseAutoIdentify);

        XmlElement node_setting_Level = document.CreateElement("setting_Level");
        node_setting_Level.InnerText = defaultView.ToString();
        preferences_node.AppendChild(node_setting_Level);

        XmlElement node_setting_UseVisualCue = document.CreateElement("setting_UseVisualCue");
        node_setting_UseVisualCue.InnerText = launchOnRelease.ToString();
        preferences_node.AppendChild(node_setting_UseVisualCue);

        XmlElement node_setting_UseForceExeResources = document.CreateElement("setting_UseForceExeResources");
        node_setting_UseForceExeResources.InnerText = closeOnRelease.ToString();
        preferences_node.AppendChild(node_setting_UseForceExeResources);

        XmlElement node_setting_UseAnimatedResults = document.CreateElement("setting_UseAnimatedResults");
        node_setting_UseAnimatedResults.InnerText = shadow.ToString();
        preferences_node.AppendChild(node_setting_UseAnimatedResults);

        keys.SaveToXml(document, preferences_node);

        profile.AppendChild(preferences_node);
    }

    /// <summary>
    /// Writes a default profile with an empty States element, so the load that follows creates only
    /// the root tile. Some values here differ from the field initializers; for example,
    /// setting_UseVisualCue is written as False while launchOnRelease starts as true. After the
    /// reload, the file's values are the ones in effect.
    /// </summary>
    private void fillProfile(string file)
    {
        XmlDocument document    = new XmlDocument();
        XmlElement profile      = document.CreateElement("Amethyst");
        XmlDeclaration dec      = document.CreateXmlDeclaration("1.0", "UTF-8", null);
        XmlNode state_node      = document.CreateElement("States");

        document.AppendChild(dec);
        document.AppendChild(profile);

        XmlElement preferences_node = document.CreateElement("Preferences");

        XmlElement node_setting_UseImePrompt = document.CreateElement("setting_UseImePrompt");
        node_setting_UseImePrompt.InnerText = false.ToString();
        preferences_node.AppendChild(node_setting_UseImePrompt);

        XmlElement node_setting_UseAlwaysActive = document.CreateElement("setting_UseAlwaysActive");
        node_setting_UseAlwaysActive.InnerText = true.ToString();
        preferences_node.AppendChild(node_setting_UseAlwaysActive);

        XmlElement node_setting_UseAutoIdentify = document.CreateElement("setting_UseAutoIdentify");
        node_setting_UseAutoIdentify.InnerText = true.ToString();
        preferences_node.AppendChild(node_setting_UseAutoIdentify);

        XmlElement node_setting_Level = document.CreateElement("setting_Level");
        // setting_Level is written as an enum name here, but ReadInt cannot parse a name, so
        // defaultView falls back to 0 on load.
        node_setting_Level.InnerText = Level.Normal.ToString();
        preferences_node.AppendChild(node_setting_Level);

        XmlElement node_setting_UseVisualCue = document.CreateElement("setting_UseVisualCue");
        node_setting_UseVisualCue.InnerText = false.ToString();
        preferences_node.AppendChild(node_setting_UseVisualCue);

        XmlElement node_setting_UseForceExeResources = document.CreateElement("setting_UseForceExeResources");
        node_setting_UseForceExeResources.InnerText = true.ToString();
        preferences_node.AppendChild(node_setting_UseForceExeResources);

        XmlElement node_setting_UseAnimatedResults = document.CreateElement("setting_UseAnimatedResults");
        node_setting_UseAnimatedResults.InnerText = false.ToString();
        preferences_node.AppendChild(node_setting_UseAnimatedResults);

        // The current keys object writes its part of Preferences, so the default profile takes
        // whatever key map this instance holds at that moment.
        keys.SaveToXml(document, preferences_node);

        profile.AppendChild(preferences_node);
        profile.AppendChild(state_node);

        document.Save(file);
    }

    /// <summary>
    /// Public settings filled by load_Preferences and written by save_Preferences; the initial
    /// values apply only until a profile is loaded.
    /// </summary>
    public bool runAtStartup = false;

    public bool fillTitleFromPath = true;

    public bool animate = true;

    public int defaultView = 0;

    public bool launchOnRelease = true;

    public KeyMap keys = new KeyMap(0);

    public bool closeOnRelease = true;

    public bool shadow = true;

    public static bool ReadBool(XmlNode Profile, string name, bool def)
    {
        bool ret = def;
        // TryParse sets its out value to false on failure, so the default has to be assigned
        // again. A missing element throws a NullReferenceException instead of yielding the
        // default.
        if (!bool.TryParse(Profile[name].InnerText.Trim(), out ret))
        {
            ret = def;
        }
        return ret;
    }

    public static int ReadInt(XmlNode Profile, string name, int def)
    {
        int ret = def;
        // As in ReadBool, a failed parse leaves 0 in ret, so the default is restored here.
        if (!int.TryParse(Profile[name].InnerText.Trim(), out ret))
        {
            ret = def;
        }
        return ret;
    }
}
