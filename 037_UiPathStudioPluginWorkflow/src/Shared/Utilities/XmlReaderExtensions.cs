/*
 * Extracts selected parts of a XAML file as text without loading the whole workflow.
 * FilterReadWorkflowXaml copies the root Activity start tag with all its attributes, lets a
 * callback append chosen child elements, then closes the tag. FilterReadXmlNode serves as that
 * callback's step, scanning forward for one named element. Elements are re-serialized by
 * NoNamespaceXmlWriter, which writes prefixed names literally and emits no namespace declarations.
 * The fragments therefore rely on the copied root attributes to declare their prefixes when the
 * combined text is parsed.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace UiPath.Studio.Plugin.Workflow.Shared.Utilities
{
    internal static class XmlReaderExtensions
    {
        /// <summary>
        /// Writes every element with an empty namespace and the prefix folded into the name. For
        /// example, 'x:Members' is emitted as that literal name with no xmlns declaration.
        /// </summary>
        private class NoNamespaceXmlWriter : XmlTextWriter
        {
            public NoNamespaceXmlWriter(TextWriter output)
                : base(output)
            {
                Formatting = Formatting.Indented;
            }

            /// <summary>
            /// Left empty so a fragment never begins with an XML declaration, which could not
            /// appear inside the assembled document.
            /// </summary>
            public override void WriteStartDocument() { }

            public override void WriteStartElement(string prefix, string localName, string ns)
            {
                if (!string.IsNullOrEmpty(prefix))
                {
                    localName = prefix + ":" + localName;
                }

                base.WriteStartElement(string.Empty, localName, string.Empty);
            }
        }

        internal static string FilterReadWorkflowXaml(string file, Action<XmlReader, StringBuilder> readContent)
        {
            var fakeWorkflowNode = string.Empty;
            var sb = new StringBuilder();

            using (XmlReader reader = XmlReader.Create(file, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
            {
                // ReadToDescendant matches the qualified name, so only an unprefixed Activity
                // element is found. Without one the method returns null, and callers treat the
                // file as having nothing to read.
                if (!reader.ReadToDescendant("Activity"))
                {
                    return null;
                }

                var xmlNodeName = reader.Name;
                sb.AppendLine("<" + xmlNodeName);
                
                // Each attribute, namespace declarations included, is copied as its name="value"
                // text on its own line, so the prefixes used by copied children stay resolvable.
                while (reader.MoveToNextAttribute())
                {
                    if (reader.NodeType == XmlNodeType.Attribute)
                    {
                        var attributeValue = reader.ReadOuterXml();
                        sb.AppendLine(attributeValue);
                    }
                }

                sb.AppendLine(">");
                // The reader is still on the last attribute, so the callback's first Read moves
                // past the start tag to the following node.
                readContent(reader, sb);
                sb.AppendLine("</" + xmlNodeName + ">");
                fakeWorkflowNode = sb.ToString();
            }
            return fakeWorkflowNode;
        }

        internal static void FilterReadXmlNode(this XmlReader reader, StringBuilder sb, string nodeName, Func<bool> stopCondition)
        {
            // Only the first element named nodeName is copied. The search also ends at the first
            // element the stop condition accepts, or at the end of the document; in those cases
            // nothing is appended.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == nodeName)
                    {
                        var readNode = reader.ReadOuterXmlWithoutNamespaceDeclaration();
                        sb.AppendLine(readNode);
                        break;
                    }

                    // This check runs after the name match, so the target element is copied even
                    // if it would also satisfy the stop condition.
                    if (stopCondition())
                    {
                        break;
                    }
                }
            }
        }

        internal static string ReadOuterXmlWithoutNamespaceDeclaration(this XmlReader reader)
        {
            // Any other node type is skipped with one Read and contributes nothing.
            if ((reader.NodeType != XmlNodeType.Attribute) && (reader.NodeType != XmlNodeType.Element))
            {
                reader.Read();
                return string.Empty;
            }
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
            // Disposing the writer flushes it, which is why the StringWriter is read only after
            // the using block ends.
            using (XmlWriter xtw = CreateXmlWriter(sw))
            {
                // if the reader is currently on an attribute, the writer will  output the full attribute
                if (reader.NodeType == XmlNodeType.Attribute)
                {
                    xtw.WriteStartAttribute(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                    WriteAttributeValue(reader, xtw);
                    xtw.WriteEndAttribute();
                }
                else // otherwise, write the full element node, including attributes, starting at the current element into the result string.
                {
                    // WriteNode copies the element's whole subtree and leaves the reader on the
                    // node after its end tag. Passing false means default attributes from a DTD
                    // are not added.
                    xtw.WriteNode(reader, false);
                }
            }
            return sw.ToString();
        }
            
        private static XmlWriter CreateXmlWriter(StringWriter sw)
        {
            var writer = new NoNamespaceXmlWriter(sw);
            return writer;
        }
            
        /// <summary>
        /// Writes each value node of the current attribute as escaped text, so characters such as
        /// &amp; are re-encoded in the output.
        /// </summary>
        private static void WriteAttributeValue(XmlReader reader, XmlWriter xtw)
        {
            // atttributes also need to write any embedded TEXT or ENTITIES 
            // if any content exists, write the current data...
            var attrName = reader.Name;

            while (reader.ReadAttributeValue())
            {
                // this can be Text, entityReference, or EndEntity, depending on content
                xtw.WriteString(reader.Value);
            }

            // Since multiple attribs are possible, we need to move back to start after reading the attr.
            reader.MoveToAttribute(attrName); //go back, in case we're in a loop
        }
    }
}
