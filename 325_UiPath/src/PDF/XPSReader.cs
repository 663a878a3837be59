/*
 * Reads an XPS package that the constructor opens read-only. Page text comes from the Glyphs
 * elements of a page, and images are decoded from the page's image parts. Only the first fixed
 * document in the sequence is used, and page numbers are one-based.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Xps.Packaging;
using System.Xml;

namespace UiPath.PDF
{
    internal sealed class XPSReader : IFileReader
    {
        private readonly IXpsFixedDocumentReader _xpsDocumentReader;
        private readonly XpsDocument _document;

        public int NumberOfPages => _xpsDocumentReader.FixedPages.Count;

        public XPSReader(string filePath)
        {
            _document = new XpsDocument(filePath, FileAccess.Read);
            // If the package has no fixed document sequence, the reader stays null.
            _xpsDocumentReader = _document.FixedDocumentSequenceReader?.FixedDocuments[0];
        }

        public string GetPageText(int pageNo, bool withFormatting = false)
        {
            var textBuilder = new StringBuilder();

            var xmlReader = _xpsDocumentReader.FixedPages[pageNo - 1].XmlReader;
            if (xmlReader == null) return textBuilder.ToString();
            while (xmlReader.Read())
            {
                // Each Glyphs run's UnicodeString is appended in markup order, followed by a
                // space, so the words come out space-separated with a trailing space.
                if (xmlReader.Name == "Glyphs" 
                    && xmlReader.HasAttributes 
                    && xmlReader.GetAttribute("UnicodeString") != null)
                {
                    textBuilder.Append(xmlReader.GetAttribute("UnicodeString") + " ");
                }
            }

            return textBuilder.ToString();
        }

        public List<Image> GetPageImages(int pageNo, ImageDpi targetDpi)
        {
            var outputImages = new List<Image>();

            foreach (var image in _xpsDocumentReader.FixedPages[pageNo - 1].Images)
            {
                // Images that fail to decode are skipped, so the list may hold fewer entries than
                // the page has image parts.
                try
                {
                    outputImages.Add(Image.FromStream(image.GetStream()));
                }
                catch (Exception)
                {

                }
            }

            return outputImages;
        }

        public void Dispose()
        {
            _document.Close();
        }
    }
}
