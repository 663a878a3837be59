/*
 * Holds a UI selector as an ordered list of tags with named attributes, converting it to and from
 * an XML fragment or an ObjectBrowser key chosen by serialization flags. Parsing wraps the
 * fragment in a root declaring the omit namespace, where attributes become inactive; writing drops
 * inactive tags. GetPartialSelector uses Subselector and IsEqual to strip a shared parent prefix
 * and link the rest to ParentSelector. The static DefaultSerialization is shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace UiPath.Core
{
    public class Selector
    {
        /// <summary>
        /// When false, inactive attributes are left out of the XML entirely instead of being
        /// written in the omit namespace; constructors set it to true.
        /// </summary>
        public bool UseOmit { get; set; }

        private void FromXmlString(string xml)
        {
            var doc = new XmlDocument { XmlResolver = null };
            // Wrapping in a root lets a fragment with several sibling tags parse as one document
            // and declares the omit prefix that inactive attributes use.
            doc.LoadXml("<root xmlns:omit='omit'>" + xml + "</root>");
            foreach (XmlElement node in doc.DocumentElement.ChildNodes)
            {
                var tag = new SelectorTag(node.Name);

                foreach (XmlAttribute nodeAttrib in node.Attributes)
                {
                    string att_name = nodeAttrib.Name;

                    bool active = true;
                    // Attributes in the omit namespace are stored inactive under their local name;
                    // Substring(5) drops the five-character omit: prefix, so omit:idx becomes idx.
                    if (nodeAttrib.NamespaceURI != null && nodeAttrib.NamespaceURI == "omit")
                    {
                        att_name = att_name.Substring(5);
                        active = false;
                    }

                    var newAtt = new SelectorAttribute(att_name, nodeAttrib.Value);
                    newAtt.SetActive(active);

                    tag.AddAttribute(newAtt);
                }
                // Parsed tags are appended, so calling this on a selector that already has tags
                // extends it rather than replacing it.
                _tags.Add(tag);
            }
        }

        public string Text => ToString();

        public Selector ParentSelector { get; internal set; }
        
        private static SelectorSerializationFlags _defaultSerialization =
            SelectorSerializationFlags.Xml;

        /// <summary>
        /// Static, so changing it affects FromString(string), Serialize and UpdateSelector on every
        /// selector.
        /// </summary>
        public static SelectorSerializationFlags DefaultSerialization
        {
            get { return _defaultSerialization; }
            set { _defaultSerialization = value; }
        }

        private List<SelectorTag> _tags = new List<SelectorTag>(10);

        public Selector()
        {
            UseOmit = true;
        }

        private Selector(SelectorTag[] tags)
            : this()
        {
            _tags = new List<SelectorTag>(tags);
        }

        /// <summary>
        /// The single tag is marked top-level and active so ToXmlDocument writes it out.
        /// </summary>
        public Selector(SelectorTag t)
            : this()
        {
            t.SetIsTopLevel(true);
            t.IsActive = true;
            _tags.Add(t);
        }

        public Selector(string theSelector)
            : this()
        {
            try
            {
                FromXmlString(theSelector);
            }
            catch (Exception e)
            {
                throw new InvalidSelectorException(e);
            }
        }

        public bool IsValid(int timeout = 350)
        {
            try
            {
                // Empty or non-top-level selectors fail without touching UiElement; otherwise the
                // result is true only if building a UiElement with this selector and timeout
                // raised no exception, which is traced before returning false.
                if (IsEmpty() || !IsTopLevel()) return false;

                var ue = new UiElement(SelectorStrategy.DEFAULT);
                ue.Timeout = timeout;
                ue.Selector = this;
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                return false;
            }
            return true;
        }

        public Selector FromString(
            SelectorSerializationFlags flags,
            string strSelector)
        {
            try
            {
                if (flags == SelectorSerializationFlags.ID)
                {
                    Selector sel = ObjectBrowser.Instance.GetSelector(strSelector);
                    // The ID form replaces this selector's tags with the list held by the
                    // looked-up selector, so both then share one list instance.
                    _tags = sel._tags;
                    ParentSelector = sel.ParentSelector;
                }
                else
                {
                    // Unlike the ID branch, the XML branch appends to existing tags and leaves
                    // ParentSelector untouched.
                    FromXmlString(strSelector);
                }
                return this;
            }
            catch (Exception e)
            {
                throw new InvalidSelectorException(e);
            }
        }

        public Selector FromString(string strSelector)
        {
            return FromString(DefaultSerialization, strSelector);
        }

        public string Serialize()
        {
            return ToString(DefaultSerialization);
        }

        public override string ToString()
        {
            return ToString(SelectorSerializationFlags.Xml);
        }

        public string ToString(SelectorSerializationFlags flags)
        {
            try
            {
                if (flags == SelectorSerializationFlags.ID)
                    return ObjectBrowser.Instance.AddSelector(this);

                return ToXmlString(flags);
            }
            catch (Exception e)
            {
                throw new InvalidSelectorException(e);
            }
        }

        public string UpdateSelector(string key)
        {
            if (DefaultSerialization != SelectorSerializationFlags.ID)
            {
                return ToString();
            }
            
            return ObjectBrowser.Instance.AddOrUpdateSelector(key, this);
        }

        private XmlDocument ToXmlDocument()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<root xmlns:omit='omit'/>");

            // basically this is an XmlCopy 
            foreach (SelectorTag tag in _tags)
            {
                // Inactive tags are skipped completely, so they do not survive a
                // serialize-and-parse round trip.
                if (!tag.IsActive)
                    continue;

                XmlElement node = doc.CreateElement(tag.TagName);

                foreach (SelectorAttribute tagAttrib in tag.GetAttributes())
                {
                    bool attrib_active = tagAttrib.IsActive();

                    // Inactive attributes go into the omit namespace, which FromXmlString treats
                    // as marking an attribute inactive.
                    if (!attrib_active)
                    {
                        // Ignore attributes marked as inactive
                        if (UseOmit)
                            node.SetAttribute(tagAttrib.GetName(), "omit", tagAttrib.GetValue().ToString());
                        continue;
                    }

                    node.SetAttribute(tagAttrib.GetName(), tagAttrib.GetValue().ToString());
                }
                doc.DocumentElement.AppendChild(node);
            }
            return doc;
        }

        private string ToXmlString(SelectorSerializationFlags flags)
        {
            XmlDocument doc = ToXmlDocument();

            // No tags, or only inactive ones, produce an empty string rather than markup.
            if (!doc.DocumentElement.HasChildNodes)
                // Empty but valid doc so far, quick exit
                return "";

            if ((flags & SelectorSerializationFlags.Multiline) != 0)
                return ToMultiLineXmlString(doc);

            // (Deprecated) Old method, could create invalid xml when using matches or contains.
            return doc.OuterXml
                .Replace("<root xmlns:omit=\"omit\">", "")
                .Replace("</root>", "")
                .Replace("'", "&apos;")
                .Replace('"', '\'');
        }

        private static string ToMultiLineXmlString(XmlDocument doc)
        {
            //Serialize without creating invalid xml by setting indent
            var NewLine = "\r\n";

            var sb = new StringBuilder();
            // Indenting with empty IndentChars puts each tag on its own line without leading
            // spaces, and NewLineHandling.Replace turns line breaks in the output into \r\n.
            var xmlWriterSettings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Indent = true,
                IndentChars = "",
                NewLineChars = NewLine,
                NewLineHandling = NewLineHandling.Replace,
            };

            using (XmlWriter xw = XmlWriter.Create(sb, xmlWriterSettings))
            {
                doc.Save(xw);
            }

            // After the root wrapper and its newline are removed, apostrophes become &apos; before
            // double quotes turn into single quotes, so name="it's" ends as name='it&apos;s'.
            return sb.ToString()
                .Replace("<root xmlns:omit=\"omit\">" + NewLine, "")
                .Replace("</root>", "")
                .Replace("'", "&apos;")
                .Replace('"', '\'');
        }

        public Selector AddTag(SelectorTag newTag)
        {
            _tags.Add(newTag);
            return this;
        }

        public SelectorTag GetTag(int poz)
        {
            try
            {
                return _tags[poz];
            }
            catch (Exception e)
            {
                throw new SelectorOperationException(e.Message, e);
            }
        }

        public SelectorTag[] GetTags()
        {
            return _tags.ToArray();
        }

        public int GetTagCount()
        {
            return _tags.Count;
        }

        public bool IsEqual(Selector otherSelector)
        {
            // Order matters, and ParentSelector and UseOmit are not compared; tags are checked
            // pairwise by SelectorTag.IsEqual.
            if (_tags.Count() != otherSelector._tags.Count())
            {
                return false;
            }

            for (var a = 0; a < _tags.Count(); a++)
            {
                if (!_tags[a].IsEqual(otherSelector._tags[a]))
                {
                    return false;
                }
            }

            return true;
        }

        public Selector Concat(Selector o)
        {
            try
            {
                SelectorTag[] otherSelectorTags = o.GetTags();

                // The appended first tag loses its top-level flag; this selector is modified in
                // place and returned.
                if (otherSelectorTags.Length > 0)
                {
                    //Mark it so it won't appear as html or wnd in the selector.
                    otherSelectorTags[0].SetIsTopLevel(false);
                }

                _tags = _tags.Concat(otherSelectorTags).ToList();
                return this;
            }
            catch (Exception e)
            {
                throw new SelectorOperationException(e.Message, e);
            }
        }

        public Selector Clone()
        {
            try
            {
                // Each tag is copied through SelectorTag.Copy; the clone starts with UseOmit true
                // and no ParentSelector.
                var newSel = new Selector();
                foreach (SelectorTag t in _tags)
                {
                    SelectorTag newTag = t.Copy();
                    newSel._tags.Add(newTag);
                }
                return newSel;
            }
            catch (Exception e)
            {
                throw new SelectorOperationException(e.Message, e);
            }
        }

        // returns a Selector with the subset selectors from this instance starting from index from
        // and ending at index to-1. (ie a[i, j)) Throws exception if indexes are out of bounds!!!
        public Selector Subselector(int from, int to)
        {
            // After the decrement to is inclusive: Subselector(1, 3) on four tags checks to = 2
            // and takes the tags at 1 and 2, while from == to throws because the range is empty.
            --to; // make it inclusive for calculation
            try
            {
                if ((from < 0) || (to < 0) )
                {
                    throw new ArgumentException("Negative indexes in Subselector");
                }
                if (from > to)
                {
                    throw new ArgumentException("Invalid indexes order in Subselector");
                }
                SelectorTag[] tags = GetTags();
                if ((from >= tags.Count()) || (to >= tags.Count()))
                {
                    throw new ArgumentException("Invalid indexes in Subselector");
                }
                
                return new Selector(tags.Skip(from).Take(to-from+1).ToArray());
            }
            catch (Exception e)
            {
                throw new SelectorOperationException(e.Message, e);
            }
        }
        
        public Selector GetPartialSelector(Selector parentSelector, bool validateFirstTag = false)
        {
            try
            {
                // Returns null for an empty parent, a prefix mismatch or any exception, but an
                // empty Selector when the parent is not shorter than this one.
                if (parentSelector.IsEmpty()) return null;

                var tagCount = GetTagCount();
                var parentSelectorTagCount = parentSelector.GetTagCount();

                if (parentSelectorTagCount >= tagCount)
                {
                    //Parent should be shorter than child selector
                    return new Selector();
                }

                // Unless validateFirstTag is set, the first tag is left out of the comparison;
                // five tags against a three-tag parent compare tags 1 and 2 and on a match return
                // tags 3 and 4.
                var first = validateFirstTag ? 0 : 1;
                if (first >= parentSelectorTagCount ||
                    Subselector(first, parentSelectorTagCount).IsEqual(parentSelector.Subselector(first, parentSelectorTagCount)))
                {
                    var subSelector = Subselector(parentSelectorTagCount, tagCount);
                    subSelector.ParentSelector = parentSelector;
                    return subSelector;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        public bool IsEmpty()
        {
            return _tags == null || GetTagCount() == 0;
        }

        public bool IsTopLevel()
        {
            if (_tags.Count == 0)
            {
                return false;
            }

            // A selector counts as top-level when its first tag is html, or wnd carrying an app
            // attribute.
            if (_tags[0].TagName == "html")
            {
                return true;
            }

            // treat wnd with app attribute as top level too
            return (_tags[0].TagName == "wnd" && _tags[0].HasAttribute("app"));
        }


        public Selector SetIsTopLevel(bool isTopLevel)
        {
            _tags[0].SetIsTopLevel(isTopLevel);
            return this;
        }

        public bool HasIndex()
        {
            if (!IsEmpty())
                return GetTags().Any(x => x.HasAttribute("idx"));
            else
                return false;
        }

        public string GetFriendlyName()
        {
            string friendlyName = string.Empty;
            try
            {
                int tagCount = GetTagCount();
                // Top-level selectors are named by their first tag plus, when longer than one tag,
                // their last; others use only the last, so three top-level tags yield name(0) +
                // name(2).
                if (IsTopLevel())
                {
                    friendlyName = GetTagFriendlyName(0);
                }
                if (tagCount > 1 || !IsTopLevel())
                {
                    friendlyName += GetTagFriendlyName(tagCount - 1);
                }
                return friendlyName;
            }
            catch
            {
                // ignored
            }
            // Reached only after an exception, such as GetTag(-1) on an empty selector, and then
            // the text is Selector unless the first tag already gave a name.
            if (string.IsNullOrEmpty(friendlyName))
                friendlyName = "Selector";

            return friendlyName;
        }

        public string GetShortFriendlyName()
        {
            // Uses the first tag's name and role separated by a space, replacing each character
            // outside letters, digits and _.',* with a space, so Save:Doc becomes Save Doc; an
            // empty selector throws here.
            return Regex.Replace(
                GetTagFriendlyName(0, true),
                @"[^a-zA-Z0-9_.',*]", " ", RegexOptions.Compiled);
        }

        private string GetTagFriendlyName(
            int tagIndex, bool split = false)
        {
            var stag = GetTag(tagIndex);
            string name = stag.GetName();
            string role = stag.GetRole();

            // some subsystems may not have a valid friendly name if we have only a role ...
            // in this case we should offer a friendly name, at least the role
            // so fallback to the long friendly name
            if (string.IsNullOrWhiteSpace(name + role))
            {
                return stag.GetSubystemFriendlyName();
            }

            return split ?
                $"{name} {role}" :
                $"{name}{role}";
        }
    }
}
