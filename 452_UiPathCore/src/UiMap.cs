using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace UiPath.Core
{
    /// <summary>
    /// Keeps a two-way map from friendly keys to selectors. Selectors are compared by content, so
    /// equal selectors share one key.
    /// </summary>
    [XmlRoot("UiMap")]
    public class UiMap : IXmlSerializable
    {
        // key to selector and opposite "database"
        private Dictionary<string, Selector> _keySelector;
        private Dictionary<Selector, string> _selectorKey;

        public UiMap()
        {
            // This comparer hashes by serialized XML, so a selector must not change while it is a
            // key here.
            _selectorKey = new Dictionary<Selector, string>(new SelectorsEqualityComparer());
            _keySelector = new Dictionary<string, Selector>();
        }
        
        public UiMap(string fromString):this()
        {
            using (var reader = XmlReader.Create(new StringReader(fromString)))
            {
                reader.MoveToContent();
                ReadXml(reader);
            }
        }

        public bool ContainsKey(string key)
        {
            return _keySelector.ContainsKey(key);
        }

        public bool ContainsValue(Selector value)
        {
            return _selectorKey.ContainsKey(value);
        }

        public Selector this[string key] => _keySelector[key];

        public string AddSelector(Selector selector)
        {
            // the idea is that if a selector is already here it's guaranteed to have 
            // a friendly key associated with it because we associate a key whenever we add a selector
            if (_selectorKey.ContainsKey(selector))
                return _selectorKey[selector];
        
            // The parent is registered first, so it already has a key when WriteXml groups
            // children under it.
            if (selector.ParentSelector != null)
                AddSelector(selector.ParentSelector);

            string key = selector.GetFriendlyName();

            if (_keySelector.ContainsKey(key))
            {
                // Duplicate names get a counter suffix such as "Button1" or "Button2".
                key = GetSelectorKey(key, 1);
            }

            _keySelector.Add(key, selector);
            _selectorKey.Add(selector, key);
            return key;
        }

        public string UpdateSelector(string key, Selector newValue)
        {
            // add or update - dictionary uses indexer in both cases
            // but if selector already exists the key needs to be changed

            string actualkey = key;
            // assume key already exists
            if (!_keySelector.ContainsKey(key))
                throw new KeyNotFoundException();

            var selectorToUpdate = _keySelector[key];
            // The old selector is removed before the new one is added. When the new one already
            // has a key, that key is returned and both keys point to the same selector.
            _selectorKey.Remove(selectorToUpdate);

            _keySelector[key] = newValue;

            if (_selectorKey.ContainsKey(newValue))
            {
                actualkey = _selectorKey[newValue];
            }
            else
            {
                _selectorKey.Add(newValue, actualkey);
            }

            // keep the parent properly if updated
            foreach (var selector in _selectorKey.Keys)
            {
                if (selector.ParentSelector != null)
                {
                    // Equals here is reference equality, not content equality, so only children
                    // that hold this exact instance are relinked.
                    if (selector.ParentSelector.Equals(selectorToUpdate))
                    {
                        selector.ParentSelector = newValue;
                    }
                }
            }
            
            return actualkey;
        }

        public void ReadXml(XmlReader reader)
        {
            reader.Read();

            if (reader.IsEmptyElement || reader.NodeType == XmlNodeType.None)
                return;

            while (reader.MoveToContent() != XmlNodeType.EndElement)
            {
                // Each Selector element may contain selector XML and then nested Selector
                // children. Children become selectors with the outer one as parent.
                string key = reader.GetAttribute("id");
                reader.MoveToContent();

                XmlReader xmlReader = reader.ReadSubtree();
                xmlReader.ReadStartElement();

                // if subtree is empty continue processing the rest of the items
                if (xmlReader.NodeType == XmlNodeType.None)
                    reader.Read();
                else
                {
                    //selector id under process
                    string selectorValue = string.Empty;
                    //read root node selector
                    while (xmlReader.Name != "Selector")
                    {
                        // Sibling nodes are gathered until the first nested Selector element or
                        // the end of the subtree.
                        selectorValue += xmlReader.ReadOuterXml();
                    }

                    //add the root
                    AddSelector(key, selectorValue);

                    //read the remaining child nodes 
                    while (xmlReader.NodeType != XmlNodeType.EndElement)
                    {
                        //get child key                   
                        string childKey = xmlReader.GetAttribute("id");

                        //get child selector
                        selectorValue = xmlReader.ReadInnerXml();

                        //add it to dicts
                        AddSelector(childKey, selectorValue);

                        //set the root as parent
                        _keySelector[childKey].ParentSelector = _keySelector[key];

                        //move to next element
                        xmlReader.MoveToContent();
                    }
                    //end element -> move to end of sub tree 
                    xmlReader.ReadEndElement();
                    reader.ReadEndElement();
                }
            }
            if (reader.NodeType == XmlNodeType.EndElement)
            {
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {

            //let the matters simple and always put the omit attrib in the root node even if we don't need it
            //anyway we must write this root element that act like a container for selectors...
            writer.WriteAttributeString("xmlns", "omit", null, "omit");
            // The top prefix is declared alongside omit so that serialized fragments using it stay
            // readable. AddSelector strips both declarations again on load.
            writer.WriteAttributeString("xmlns", "top", null, "top");

            //iterate only once through the selectors and sort them in lists...

            var parentChildPresent = new Dictionary<string, HashSet<string>>();

            foreach (var k2sPair in _keySelector)
            {
                if (k2sPair.Value.ParentSelector != null)
                {
                    // The parent's key is taken from this map, where AddSelector registered it.
                    string parentKey = _selectorKey[k2sPair.Value.ParentSelector];

                    // we've got a parent
                    if (parentChildPresent.ContainsKey(parentKey))
                    {
                        // Add child to list
                        parentChildPresent[parentKey].Add(k2sPair.Key);
                    }
                    else
                    {
                        // Add child list
                        // we didn't seen the parent yet, record it
                        parentChildPresent.Add(parentKey, new HashSet<string> { k2sPair.Key });
                    }
                }
                else if (!parentChildPresent.ContainsKey(k2sPair.Key))
                {
                    // selector has no parent, just record it in the
                    // selector's list unless its children already did
                    parentChildPresent[k2sPair.Key] = new HashSet<string>();
                }
            }

            //ok, wrote here the selectors...

            foreach (var p2ls in parentChildPresent)
            {
                //write parent
                writer.WriteStartElement("Selector");
                writer.WriteAttributeString("id", p2ls.Key);

                //write parent
                writer.WriteRaw(_keySelector[p2ls.Key].ToString(SelectorSerializationFlags.Multiline));

                // write the rest of the children
                foreach (string s in p2ls.Value)
                {
                    writer.WriteStartElement("Selector");
                    writer.WriteAttributeString("id", s);
                    writer.WriteRaw(_keySelector[s].ToString(SelectorSerializationFlags.Multiline));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public string Serialize()
        {
            var stringWriter = new StringWriter();
            var xmlSerializer = new XmlSerializer(typeof(UiMap));
            xmlSerializer.Serialize(stringWriter, this);

            return stringWriter.GetStringBuilder().ToString();
        }

        public bool IsEmpty()
        {
            return _selectorKey.Count == 0 || _keySelector.Count == 0;
        }

        private string GetSelectorKey(string name, int index)
        {
            string key = name + index;

            while (_keySelector.ContainsKey(key))
            {
                key = name + ++index;
            }

            return key;
        }

        private void AddSelector(string key, string selectorValue)
        {
            // Declarations copied in by ReadOuterXml are removed so that the fragment parses
            // inside Selector's own wrapper.
            selectorValue = selectorValue.Replace("xmlns:omit=\"omit\"", "");
            selectorValue = selectorValue.Replace("xmlns:top=\"top\"", "");
            var newSelector =
                new Selector().FromString(SelectorSerializationFlags.Xml, selectorValue);

            // add to Selector to key dictionary
            _keySelector.Add(key, newSelector);

            // add/or update to key to Selectors dictionary
            _selectorKey[newSelector] = key;
        }
    }
}
