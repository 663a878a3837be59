extern alias P084;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using P084::UiPath.IntelligentOCR.Activities.DataExtraction;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using Xunit;

namespace Enterprise.Tests.P307
{
    /// <summary>
    /// A page range of a document (the data extraction scope's bounds). Cutting a TIFF's pages out needs GDI+'s
    /// multi-frame TIFF encoder, which Mono's libgdiplus lacks, and a PDF's needs the PDF licence: here the
    /// range's checks and the licence gate are followed.
    /// </summary>
    public class DocumentBoundsHandlerTests
    {
        private static readonly string[] PageTexts = { "first page", "second page", "third page" };
        private static readonly string Text = string.Join("\n", PageTexts);

        [Fact]
        public void Create_NeedsNoRangeForTheWholeDocumentAndRefusesRangesOutsideIt()
        {
            var storage = new Storage();

            Assert.Null(DocumentBoundsHandler.Create(new ResultsDocumentBounds(0, 3, 0, Text.Length), Dom("image/tiff"), Text, "scan.tiff", storage));
            Assert.Throws<ArgumentException>(() => DocumentBoundsHandler.Create(new ResultsDocumentBounds(2, 2, 0, Text.Length), Dom("image/tiff"), Text, "scan.tiff", storage));
            Assert.Throws<InvalidOperationException>(() => DocumentBoundsHandler.Create(new ResultsDocumentBounds(1, 1, 0, Text.Length), Dom("image/png"), Text, "scan.png", storage));
        }

        [Fact]
        public void Create_CutsNoPdfPagesWithoutAValidPdfLicence()
        {
            var storage = new Storage();
            storage.Files["form.pdf"] = new byte[] { 1 };

            // Refused before the file is read: the licence check fails (here the licence manager doesn't even
            // start, as the build carries no licence data).
            Assert.ThrowsAny<Exception>(() => DocumentBoundsHandler.Create(new ResultsDocumentBounds(1, 1, 0, Text.Length), Dom("application/pdf"), Text, "form.pdf", storage));
            Assert.Equal(0, storage.Reads);
            Assert.Empty(storage.Files.Keys.Where(k => k != "form.pdf"));
        }

        private static Document Dom(string contentType)
        {
            var index = 0;
            var pages = PageTexts.Select((text, pageIndex) =>
            {
                var word = new Word { Text = text, IndexInText = index, Box = Box.CreateUnchecked(0, 0, 50, 10) };
                var group = new WordGroup { Words = new[] { word }, IndexInText = index, Length = text.Length };
                var page = new Page
                {
                    PageIndex = pageIndex, IndexInText = index, TextLength = text.Length, Size = Box.CreateUnchecked(0, 0, 100, 100),
                    Sections = new[] { new PageSection { WordGroups = new[] { group }, IndexInText = index, Length = text.Length } },
                };
                index += text.Length + 1;
                return page;
            }).ToArray();
            return new Document { DocumentId = "doc", ContentType = contentType, Length = Text.Length, Pages = pages, DocumentMetadata = new List<Metadata>() };
        }

        private sealed class Storage : DocumentBoundsHandler.IFileStorage
        {
            public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

            public int Reads { get; private set; }

            public Stream Read(string path)
            {
                Reads++;
                return new MemoryStream(Files[path]);
            }

            public void Store(Stream stream, string path) => Files[path] = ((MemoryStream)stream).ToArray();

            public void Delete(string path) => Files.Remove(path);

            public string GetTempFilePath() => "temp" + Files.Count;
        }
    }
}
