/*
 * Represents one tag of a selector: a lowercase tag name, a top-level flag, an active flag and an
 * ordered list of attributes that can be read, set, replaced or removed by name. Serialization
 * goes through Selector, either by wrapping a copy of the tag in a one-tag selector or by parsing
 * a string and taking its first tag. GetName and GetRole derive short display words from the first
 * non-empty attribute in a per-subsystem list, and roles are normalized through a mapping table.
 * IsEqual compares tags by name, top-level flag and active attributes.
 */
namespace UiPath.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;

    public class SelectorTag : System.ICloneable
    {
        /// <summary>
        /// Maps lowercased role, type or class values to short role words for GetRole. The lookup
        /// uses ContainsKey on the whole string, so an asterisk in a key is compared as an ordinary
        /// character.
        /// </summary>
        private static Dictionary<string, string> s_typeMapping = new Dictionary<string, string>()
        {
            {"text","field"},
            {"push button","button"},
            {"editable text","edit"},
            {"submit_button","button"},
            {"submit button","button"},
            {"radio button","radio"},
            {"menu item","menu"},
            {"page tab","tab"},
            {"link","link"},
            {"list item","item"},
            {"reset","button"},
            {"image","image"},
            {"submit","button"},
            {"img","image"},
            {"a","link"},
            {"textarea","textarea"},
            {"search","field"},
            {"password","field"},
            {"combo box","combo"},

            {"windowsforms*.edit*","edit"},
            {"windowsforms*.button.app.*","button"},
            {"windowsforms*.richedit*.*","edit"},
            {"_wwg","edit"},
            {"#32768", "menu"},
            {"#32769", "desktop"},
            {"#32770", "dialog"},
            {"#32771", "switch"},
            {"#32772", "icon"},
            {"window", "window"},
            {"client", "client"},
        };

        /// <summary>
        /// Friendly names per subsystem, looked up by GetSubystemFriendlyName with the value
        /// returned by GetSubsystem.
        /// </summary>
        private static Dictionary<string, string> s_subsystemNames = new Dictionary<string, string>()
        {
            {"wnd", "Window"},
            {"aa", "Control" },
            {"ctrl", "Control"},
            {"java", "JavaElement"},
            {"html", "Page"},
            {"webctrl", "WebElement"},
            {"nav", "RelativeElement"},
            {"snapshot", "Snapshot"},
            {"uia", "Element"},
        };

        private bool _isTopLevel = false;

        private string _tagName = "";
        public string TagName
        {
            get { return _tagName; }
            set { _tagName = value; }
        }

        public bool IsActive { get; set; }

        private List<SelectorAttribute> _attributes = new List<SelectorAttribute>(10); //10 attributes to begin with

        public SelectorTag(string tagName)
        {
            // Names are stored lowercase, so IsEqual and the subsystem switches don't depend on
            // the caller's casing. A null name throws here.
            _tagName = tagName.ToLower();
            IsActive = true;
        }

        /// <summary>
        /// Used by Clone. The clone gets its own list filled with the results of
        /// SelectorAttribute.Copy, so adding or removing attributes on one tag doesn't affect the
        /// other.
        /// </summary>
        private SelectorTag(SelectorTag tag)
        {
            _tagName = tag._tagName;
            this._isTopLevel = tag._isTopLevel;
            IsActive = tag.IsActive;
            this._attributes = new List<SelectorAttribute>(tag._attributes.Count);
            foreach (SelectorAttribute attr in tag._attributes)
            {
                _attributes.Add(attr.Copy());
            }
        }

        /// <summary>
        /// Parses the string as a whole selector and keeps only its first tag's name, top-level
        /// flag and attribute list. That list object is taken over directly, not rebuilt, and
        /// IsActive keeps its current value.
        /// </summary>
        public SelectorTag FromString(TagSerializationFormat flags, string strSelector)
        {
            var selector = new Selector();
            selector.FromString((SelectorSerializationFlags)flags, strSelector);
            var tag = selector.GetTag(0);
            _tagName = tag._tagName;
            _isTopLevel = tag._isTopLevel;
            _attributes = tag._attributes;
            return this;
        }

        public string ToString(TagSerializationFormat format = TagSerializationFormat.Xml)
        {
            // Formats by wrapping a copy of this tag in a one-tag Selector; the format value is
            // cast straight to SelectorSerializationFlags.
            return AsSelector().ToString((SelectorSerializationFlags)format);
        }

        /// <summary>
        /// Same as ToString, but with UseOmit turned off on the wrapping selector.
        /// </summary>
        public string ToStringNoOmit(TagSerializationFormat format = TagSerializationFormat.Xml)
        {
            return AsSelector(false).ToString((SelectorSerializationFlags)format);
        }

        public override string ToString()
        {
            return ToString(TagSerializationFormat.Xml);
        }

        public int GetAttributeCount() { return _attributes.Count(); }

        public SelectorAttribute[] GetAttributes()
        {
           return _attributes.ToArray();
        }

        public object GetAttributeValue(string name)
        {
            var attr = _attributes.Find(a => a.GetName() == name);
            return attr == null ? null : attr.GetValue();
        }

        public SelectorAttribute GetAttribute(string name) {
            return _attributes.Find(a => a.GetName() == name);
        }

        /// <summary>
        /// Changes the value of an existing attribute object in place, or appends a new one at the
        /// end. Names are compared exactly, including case.
        /// </summary>
        public SelectorTag SetAttribute(string name, object value)
        {
            var attr = _attributes.Find(a => a.GetName() == name);
            if (attr != null)
            {
                attr.SetValue(value);
            }
            else
            {
                _attributes.Add(new SelectorAttribute(name, value));
            }
            return this;
        }
        
        /// <summary>
        /// Unlike SetAttribute, this replaces the whole attribute object while keeping its position
        /// in the list, or appends it when the name is new.
        /// </summary>
        public SelectorTag AddAttribute(SelectorAttribute newAttr)
        {
            var newName = newAttr.GetName();
            var index = _attributes.FindIndex(a => a.GetName() == newName);
            if (index != -1)
            {
                _attributes[index] = newAttr;
            }
            else
            {
                _attributes.Add(newAttr);
            }
            return this;
        }

        //returns true if an attribute with the indicated name exists, false if it doesn't.
        public bool HasAttribute(string name)
        {
            return _attributes.Find(a => a.GetName() == name) != null;
        }

        /// <summary>
        /// Removing a name that isn't present does nothing; only the first attribute with that name
        /// is removed.
        /// </summary>
        public SelectorTag RemoveAttribute(string name)
        {
            var attr = _attributes.Find(a => a.GetName() == name);
            if (attr != null)
            {
                _attributes.Remove(attr);
            }
            return this;
        }
        
        /// <summary>
        /// "ctrl" is reported as "aa", so both take the same branches in GetName, GetRole and the
        /// friendly-name lookup.
        /// </summary>
        public string GetSubsystem()
        {
            if (_tagName == "ctrl")
            {
                return "aa";
            }
            return _tagName;
        }
        
        public bool IsTopLevel()
        {
            return _isTopLevel;
        }

        public SelectorTag SetIsTopLevel(bool isTopLevel)
        {
            _isTopLevel = isTopLevel;
            return this;
        }

        public SelectorTag Copy()
        {
            return (SelectorTag)Clone();
        }

        public object Clone()
        {
            return new SelectorTag(this);
        }

        public Selector AsSelector(bool useOmit = true)
        {
            // Wraps a copy, so attributes added or removed through the returned selector don't
            // change this tag's list.
            return new Selector(Copy()) { UseOmit = useOmit };
        }

        private const int MAX_ATTR_FRIENDLY_NAME = 10;

        /// <summary>
        /// Takes a display name from the first non-empty attribute in a subsystem-specific order
        /// and shortens it with TransformAsWord. Subsystems without a case here, such as "nav",
        /// return null.
        /// </summary>
        public string GetName()
        {
            string nameOut = null;

            switch (GetSubsystem())
            {
                case "wnd":
                    nameOut = GetNameWin32();
                    break;
                case "uia":
                case "ctrl":
                case "aa":
                    nameOut = GetNameAA();
                    break;
                case "html":
                    nameOut = GetNameHTML();
                    break;
                case "webctrl":
                    nameOut = GetNameWebCtrl();
                    break;
                case "java":
                    nameOut = GetNameJava();
                    break;
                default:
                    return null;
            }

            return TransformAsWord(nameOut);
        }

        /// <summary>
        /// For wnd, aa and java tags, the attribute named by ClsAttribute is tried first, then
        /// those named by TypeAttribute, RoleAttribute and AppAttribute. The lowercased result is
        /// replaced through s_typeMapping when it is listed there; for example, "push button"
        /// becomes "button" and then "Button". Subsystems without a case, including uia, return
        /// null.
        /// </summary>
        public string GetRole()
        {
            string roleOut = null;
            switch (GetSubsystem())
            {
                case "wnd":
                case "aa":
                case "java":
                    roleOut = SafeGetAttribute(UiPath.Core.Properties.Resources.ClsAttribute);
                    if (roleOut == null)
                    {
                        roleOut = GetBestAttribute(new string[] { UiPath.Core.Properties.Resources.TypeAttribute, UiPath.Core.Properties.Resources.RoleAttribute, UiPath.Core.Properties.Resources.AppAttribute });
                    }
                    break;
                case "html":
                    roleOut = "page";
                    break;
                case "webctrl":
                    roleOut = GetBestAttribute(new string[] { UiPath.Core.Properties.Resources.TypeAttribute, UiPath.Core.Properties.Resources.TagAttribute });
                    break;
                default:
                    return null;
            }
            if (roleOut != null )
            {
                roleOut = roleOut.ToLower();
                if (s_typeMapping.ContainsKey(roleOut))
                {
                    roleOut = s_typeMapping[roleOut];
                }
            }
            
            return TransformAsWord(roleOut);
        }

        public string GetSubystemFriendlyName()
        {
            var subsystem = GetSubsystem();
            string name;
            if (s_subsystemNames.TryGetValue(subsystem, out name))
            {
                return name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Capitalizes the first character, drops ".exe", and removes every character that isn't a
        /// word character, underscore or hyphen. Anything longer than ten characters is cut to its
        /// first nine. For example, "calc app.exe" becomes "Calc app.exe", then "Calc app", then
        /// "Calcapp". Null or whitespace input is returned unchanged.
        /// </summary>
        private string TransformAsWord(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            input = input[0].ToString().ToUpper() + input.Substring(1);
            input = input.Replace(".exe", "");
            input = Regex.Replace(input, @"[^\w_-]*", "");

            if (input.Length > MAX_ATTR_FRIENDLY_NAME)
            {
                input = input.Remove(MAX_ATTR_FRIENDLY_NAME - 1);
            }
            return input;
        }

        /// <summary>
        /// GetAttribute returns null for a missing name, and the exception that follows is caught.
        /// As a result, a missing attribute, a null value and an empty string all come back as
        /// null.
        /// </summary>
        private string SafeGetAttribute(string attributeName)
        {
            string ret = null;
            try
            {
                ret = GetAttribute(attributeName).GetValue().ToString();
            }
            catch { }
            if (ret == string.Empty)
            {
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Returns the first attribute value in the list that is present and non-empty, so the list
        /// order sets the priority. Returns null if none qualifies.
        /// </summary>
        private string GetBestAttribute(string[] attributes)
        {
            foreach (string attribute in attributes)
            {
                string foundattribute = SafeGetAttribute(attribute);
                if (foundattribute != null)
                {
                    return foundattribute;
                }
            }
            return null;
        }

        private string GetNameWebCtrl()
        {
            return GetBestAttribute(new string[] { UiPath.Core.Properties.Resources.AANameAttribute, UiPath.Core.Properties.Resources.NameAttribute, UiPath.Core.Properties.Resources.TextAttribute });
        }

        private string GetNameJava()
        {
            return GetBestAttribute(new string[] { UiPath.Core.Properties.Resources.NameAttribute, UiPath.Core.Properties.Resources.VirtualNameAttribute, UiPath.Core.Properties.Resources.TextAttribute});
        }

        private string GetNameAA()
        {
            return GetBestAttribute(new string[] { UiPath.Core.Properties.Resources.NameAttribute, UiPath.Core.Properties.Resources.CtrlNameAttribute, UiPath.Core.Properties.Resources.TextAttribute, UiPath.Core.Properties.Resources.TitleAttribute });
        }

        private string GetNameHTML()
        {
            return GetBestAttribute(new string[] { UiPath.Core.Properties.Resources.TitleAttribute, UiPath.Core.Properties.Resources.UrlAttribute });
        }

        private string GetNameWin32()
        {
            return GetBestAttribute(new string[] { UiPath.Core.Properties.Resources.AANameAttribute, UiPath.Core.Properties.Resources.TitleAttribute, UiPath.Core.Properties.Resources.CtrlNameAttribute, UiPath.Core.Properties.Resources.NameAttribute});
        }

        /// <summary>
        /// One-directional: every active attribute here needs an equal active attribute in t, but
        /// extra attributes in t are ignored. So a.IsEqual(b) can be true while b.IsEqual(a) is
        /// false. Inactive attributes and the tags' own IsActive flags are not compared.
        /// </summary>
        public bool IsEqual(SelectorTag t)
        {
            if (this._isTopLevel != t._isTopLevel)
            {
                return false;
            }

            if (!_tagName.Equals(t._tagName))
            {
                return false;
            }

            for (int i = 0; i < _attributes.Count; ++i)
            {
                if (_attributes[i].IsActive())
                {
                    if (!(t._attributes.Any(attr => attr.IsActive() && attr.IsEqual(_attributes[i]))))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
