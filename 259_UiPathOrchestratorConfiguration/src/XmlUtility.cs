/*
 * Reads an XML file at the given path into an XmlDocument, with DTDs ignored and no XmlResolver
 * set on either the reader or the document.
 */
#nullable disable
using System.IO;
using System.Xml;

#nullable enable
namespace UiPath.Orchestrator.Configuration;

public static class XmlUtility
{
    public static XmlDocument SafeLoadXmlFile(string path)
    {
        using (var streamReader = new StreamReader(path))
        {
            var settings = new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Ignore };
            using (var reader = XmlReader.Create(streamReader, settings))
            {
                var xd = new XmlDocument() { XmlResolver = null };
                xd.Load(reader);
                // Returning disposes the reader and stream, which is fine because Load has already
                // read the whole file into memory.
                return xd;
            }
        }
    }
}
