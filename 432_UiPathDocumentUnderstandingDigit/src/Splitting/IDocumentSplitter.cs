using System.Collections.Generic;
using System.IO;
using UiPath.DocumentUnderstanding.Digitizer.Digitization;

namespace UiPath.DocumentUnderstanding.Digitizer.Splitting
{
    /// <summary>
    /// Splits PDF, TIFF and image documents into pages; page numbers are zero-based.
    /// </summary>
    internal interface IDocumentSplitter
    {
        /// <summary>
        /// The page as a document of its own (a PDF page as a one-page PDF, a TIFF frame as a one-page TIFF).
        /// </summary>
        Stream GetPageFromStream(Stream input, string inputContentType, int pageNumber);

        int GetPageCount(Stream input, string inputContentType);

        bool CanHandleContentType(string contentType);

        /// <summary>
        /// Every page of the document, each owning its stream.
        /// </summary>
        IReadOnlyCollection<Content> GetAllPages(Content document);

        IReadOnlyCollection<Stream> GetPagesFromTiff(Stream input, int startIndex, int pageCount);
    }
}
