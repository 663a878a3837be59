using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace UiPath.Common.Helpers
{
    /// <summary>
    /// Wraps one XDocument; edits stay in memory until SaveToFile writes them out.
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// The default <see cref="XmlWriterSettings"/> used when saving XML files
        /// </summary>
        private static readonly XmlWriterSettings DefaultXmlWriterSettings = new XmlWriterSettings
        {
            OmitXmlDeclaration = false,
            Encoding = new UTF8Encoding(/* BOM */false),
            Indent = true,
        };

        /// <summary>
        /// the config document
        /// </summary>
        public XDocument Document { get; private set; }

        /// <summary>
        /// creates an instance from a config file
        /// </summary>
        /// <param name="configFile">the config file path</param>
        public static ConfigHelper FromFile(string configFile)
        {
            return new ConfigHelper
            {
                Document = XDocument.Load(configFile),
            };
        }

        /// <summary>
        /// Creates the config helper from a string which contains an XML
        /// </summary>
        /// <param name="xmlString">the XML string</param>
        public static ConfigHelper FromString(string xmlString)
        {
            // Blank or whitespace input gives an empty document with no root, so a later path
            // creates its own first-level element.
            return new ConfigHelper
            {
                Document = string.IsNullOrWhiteSpace(xmlString)
                    ? new XDocument()
                    : XDocument.Parse(xmlString),
            };
        }

        /// <summary>
        /// updates / inserts a key in the config document
        /// </summary>
        /// <param name="elementXPath">the xpath for the key element</param>
        /// <param name="value">the value of the key element</param>
        public void InsertOrUpdateKey(string elementXPath, string value)
        {
            // A value that parses as XML becomes the element's child; otherwise it becomes text
            // content.
            CreateXmlNodeFromXmlPath(Document, elementXPath, value);
        }

        /// <summary>
        /// updates / inserts an XML node in the config document
        /// </summary>
        /// <param name="elementXPath">the xpath to the node</param>
        /// <param name="xmlContent">the XML content of the node</param>
        public void InsertOrUpdateNode(string elementXPath, string xmlContent)
        {
            CreateXmlNodeFromXmlPath(Document, elementXPath, xmlContent);
        }

        /// <summary>
        /// inserts an XML node in the config document if it does not exists
        /// </summary>
        /// <param name="xPath">the xpath of the node</param>
        /// <param name="value">the XML content of the node</param>
        /// <returns></returns>
        public bool InsertNodeIfNotExist(string xPath, string value)
        {
            // XPathEvaluate is cast to a sequence, so the path must select nodes; a path yielding
            // a number, string or boolean fails the cast.
            if (!((IEnumerable<object>)Document.XPathEvaluate(xPath)).Any())
            {
                // Builds the missing path first, then swaps the last element for the parsed value,
                // so the element's name comes from the value, not the path.
                var newNode = CreateXmlNodeFromXmlPath(Document, xPath);
                XElement replacementElement = XElement.Parse(value);
                // If the path already ends in an attribute, this replaces the attribute's owning
                // element.
                newNode.ReplaceWith(replacementElement);
                return true;
            }

            return false;
        }

        private const string AddElementName = "add";
        private const string KeyAttribute = "key";
        private const string ValueAttribute = "value";
        private const string ElementName = "elementName";
        private const string AttributeName = "attributeName";
        private const string AttributeValue = "attributeValue";
        private const string ElementWithAttributePattern = "^(?<elementName>[^\\[\\]]+)(?<attributeGroup>\\[@(?<attributeName>.+)=['\"](?<attributeValue>.*)['\"]\\])?$";


        /// <summary>
        /// gets an attribute value based on the xpath
        /// </summary>
        /// <param name="attributeXPath">the xpath of the attribute</param>
        /// <returns>the value of the attribute, null if no attribute is found</returns>
        /// <exception cref="ArgumentException">if the <paramref name="attributeXPath"/> doesn't identify an attribute,
        /// but an element/node</exception>
        public string GetXmlAttributeValue(string attributeXPath)
        {
            // Only the first match counts; further matches are ignored.
            var result = ((IEnumerable<object>)Document.XPathEvaluate(attributeXPath)).FirstOrDefault();
            if (result != null)
            {
                if (result is XAttribute attr)
                {
                    return attr.Value;
                }
            }
            else
            {
                // Nothing matched, so null; a matched node that is not an attribute throws below.
                return null;
            }

            // if here then the xpath specifies an element/node
            throw new ArgumentException();
        }

        /// <summary>
        /// updates config file at specified XPath with the values at the respective key=value pair
        /// </summary>
        /// <param name="semicolonSeparatedPairs">is in the format "key=value;key=value;key=value" </param>
        /// <param name="parentElementXPath">xpath of the element under which to add/update respective keys</param>
        /// <exception cref="ArgumentException">if the <paramref name="semicolonSeparatedPairs"/> is in the wrong format</exception>
        public void UpdateConfigByDictionary(string semicolonSeparatedPairs, string parentElementXPath)
        {
            // If the path matches nothing, parentElement is null and the update below throws.
            var parentElement = Document.XPathSelectElement(parentElementXPath);
            var pairsDictionary = MsiHelper.GetDictionaryFromKeyValueString(semicolonSeparatedPairs);
            UpdateAppSettingsNode(parentElement, pairsDictionary);
        }

        /// <summary>
        /// updates an attribute of the document if its value is the expected one
        /// </summary>
        /// <param name="attributeXPath">the xpath of the attribute</param>
        /// <param name="oldValue">the expected old value</param>
        /// <param name="newValue">the new value, if the oldValue is the old one</param>
        /// <returns>
        /// true if the new value has been set
        /// false if the attribute does not exists or the old value doesn't match</returns>
        public bool ReplaceAttributeValue(string attributeXPath, string oldValue, string newValue)
        {
            var result = ((IEnumerable<object>)Document.XPathEvaluate(attributeXPath)).FirstOrDefault() as XAttribute;
            if (result == null)
            {
                return false;
            }

            // Ordinal-sensitive comparison; for example "True" does not match "true".
            if (string.Compare(result.Value, oldValue) == 0)
            {
                result.Value = newValue;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// saves the document to file using a UTF-8 writer
        /// </summary>
        /// <param name="configFile">the file to save it to</param>
        public void SaveToFile(string configFile)
        {
            // Overwrites the file; output is indented UTF-8 without a byte order mark, with a
            // declaration.
            using (var writer = XmlWriter.Create(configFile, DefaultXmlWriterSettings))
            {
                Document.Save(writer);
            }
        }

        private static XElement CreateXmlNodeFromXmlPath(XDocument document, string xPath, string value = null)
        {
            // try get node
            var result = ((IEnumerable<object>)document.XPathEvaluate(xPath)).FirstOrDefault();

            // update/create
            if (result != null)
            {
                if (result is XAttribute resultAttr)
                {
                    // update attribute value instead of node
                    resultAttr.Value = value;
                    // The parent is returned so callers always get an element back.
                    return resultAttr.Parent;
                }
                else if (result is XElement element)
                {
                    // update node
                    if (value != null)
                    {
                        XElement innerXml = null;
                        try
                        {
                            // parse custom XML content
                            innerXml = XElement.Parse(value);
                        }
                        catch
                        {
                            // Parse failure means the value is plain text, not XML.
                            innerXml = null;
                        }

                        if (innerXml != null)
                        {
                            // replace node with custom XML content
                            element.ReplaceNodes(innerXml);
                        }
                        else
                        {
                            // replace inner XML
                            element.Value = value;
                        }
                    }

                    // The updated element stays in the document and is returned.
                    return element;
                }

                // here if the xPath identified something other than an attribute or element
                throw new ArgumentException();
            }
            else
            {
                // create 
                // first try to identify parent and child
                string xPathToParent = xPath.Substring(0, xPath.LastIndexOf('/'));
                // A path with no '/' makes LastIndexOf return -1, and the Substring above throws
                // before this line.
                string nameOfElement = xPath.Substring(xPath.LastIndexOf('/') + 1);
                if (string.IsNullOrWhiteSpace(xPathToParent))
                {
                    // first-level element
                    var element = new XElement(nameOfElement);
                    // Adding a second root to a document that already has one throws.
                    document.Add(element);
                    return element;
                }
                else
                {
                    // get or create parent 
                    var parent = CreateXmlNodeFromXmlPath(document, xPathToParent);

                    // handle last part
                    if (nameOfElement.StartsWith("@"))
                    {
                        // attribute
                        var attributeName = nameOfElement.Substring(1); // remove '@'
                        // A null value removes the attribute instead of setting it.
                        parent.SetAttributeValue(attributeName, value);
                        return parent; // only returns parent, because an attribute cannot have children
                    }
                    else
                    {
                        // element
                        var elementMatch = Regex.Match(nameOfElement, ElementWithAttributePattern);

                        // An unmatched segment leaves this group empty, and an empty element name
                        // throws.
                        var newElement = new XElement(elementMatch.Groups[ElementName].Value);
                        if (elementMatch.Groups[AttributeName].Success && elementMatch.Groups[AttributeValue].Success)
                        {
                            // element[@attribute='value']
                            var newAttributeName = elementMatch.Groups[AttributeName].Value;
                            var newAttributeValue = elementMatch.Groups[AttributeValue].Value;
                            newElement.SetAttributeValue(newAttributeName, newAttributeValue);
                        }

                        // Predicates other than a single attribute test are not reproduced, so a
                        // later lookup may still not match the created element.
                        parent.Add(newElement);
                        return newElement;
                    }
                }
            }
        }

        private static void UpdateAppSettingsNode(XElement parent, Dictionary<string, string> dictionary)
        {
            foreach (var kvp in dictionary)
            {
                var key = kvp.Key;
                var value = kvp.Value;

                // Searches all descendants, not just children, so a nested "add" with the same key
                // is updated in place.
                var foundKeyElement = GetKeyElement(parent, key);
                if (foundKeyElement == null)
                {
                    // not found as key element, add new element
                    foundKeyElement = new XElement(AddElementName,
                        new XAttribute(KeyAttribute, key),
                        new XAttribute(ValueAttribute, value));
                    // Order of new entries follows the dictionary's enumeration order.
                    parent.Add(foundKeyElement);
                }
                else
                {
                    // was found as key element, update value attribute
                    foundKeyElement.Attribute(ValueAttribute).Value = value;
                }
            }
        }

        /// <summary>
        /// Every "add" descendant needs a key attribute; one without it throws here.
        /// </summary>
        private static XElement GetKeyElement(XElement parent, string keyValue) => parent
            .Descendants(AddElementName)
            .Where(node => node.Attribute(KeyAttribute).Value == keyValue)
            .FirstOrDefault();
    }
}
