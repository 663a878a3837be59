/*
 * Builds an XML Document Transform in memory that sets keys inside one configuration section. The
 * constructor creates a configuration root that declares the xdt namespace and holds one child
 * element named by section. Each accepted ReplaceIf call appends a pair of add elements, and the
 * methods return the builder so calls can be chained. BuildXdt serializes the tree and loads it as
 * an XmlTransformation for applying to a config file.
 */
using System.Xml.Linq;
using Microsoft.Web.XmlTransform;

namespace DataMigrator.Cli.Utils
{
    public class XdtBuilder
    {
        private static readonly XNamespace XdtNs = "http://schemas.microsoft.com/XML-Document-Transform";
        private readonly XElement _root;
        private readonly XElement _appSettingselement;

        public XdtBuilder(string section)
        {
            _root = new XElement("configuration",
                new XAttribute(XNamespace.Xmlns + "xdt", XdtNs));

            _appSettingselement = new XElement(section);

            _root.Add(_appSettingselement);
        }

        public XdtBuilder ReplaceIfNotNull(string appConfigKey, string? value)
        {
            if (value is null)
            {
                return this;
            }

            return Replace(appConfigKey, value);
        }

        /// <summary>
        /// Unlike ReplaceIfNotNull, this also skips "", so an empty value leaves any existing
        /// setting untouched rather than writing an empty value.
        /// </summary>
        public XdtBuilder ReplaceIfNotEmpty(string appConfigKey, string? value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return this;
            }

            return Replace(appConfigKey, value);
        }

        /// <summary>
        /// The InsertIfMissing entry comes first so that a key-only element exists, and the Replace
        /// entry then swaps in the element carrying the value; the key ends up set whether or not
        /// it was already present.
        /// </summary>
        private XdtBuilder Replace(string appConfigKey, string value)
        {
            var add = new XElement("add",
                new XAttribute(XdtNs + "Locator", "Match(key)"),
                new XAttribute(XdtNs + "Transform", "InsertIfMissing"),
                new XAttribute("key", appConfigKey));

            var replace = new XElement("add",
                new XAttribute(XdtNs + "Locator", "Match(key)"),
                new XAttribute(XdtNs + "Transform", "Replace"),
                new XAttribute("key", appConfigKey),
                new XAttribute("value", value));

            _appSettingselement.Add(add);
            _appSettingselement.Add(replace);
            return this;
        }

        public XmlTransformation BuildXdt()
        {
            // Serializes the whole root element each time it is called, and no logger is passed.
            return new XmlTransformation(GetStream(_root.ToString()), null);
        }

        private static Stream GetStream(string str)
        {
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(str ?? ""));
        }
    }
}
