/*
 * Parses configuration XML text into an XmlDocument with external resolution switched off. Neither
 * the reader nor the document has an XmlResolver, and DTDs are ignored instead of processed, so
 * nothing outside the given text is fetched while loading.
 */
using System.IO;
using System.Xml;

namespace UiPath.Orchestrator.Scheduling.Configuration
{
    internal static class XmlUtility
    {
        public static XmlDocument SafeLoadXml(string xmlText)
        {
            using (var stringReader = new StringReader(xmlText))
            {
                var settings = new XmlReaderSettings
                {
                    XmlResolver = null,
                    DtdProcessing = DtdProcessing.Ignore,
                };

                using (var reader = XmlReader.Create(stringReader, settings))
                {
                    var xmlDocument = new XmlDocument
                    {
                        XmlResolver = null
                    };

                    // Malformed text throws an XmlException here.
                    xmlDocument.Load(reader);
                    return xmlDocument;
                }
            }
        }
    }
}
