/*
 * Contract for reading a document's page count, page text and rendered page images, and for
 * disposing the reader.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace UiPath.PDF
{
    public interface IFileReader : IDisposable
    {
        int NumberOfPages { get; }

        string GetPageText(int pageNo, bool withFormatting = false);

        List<Image> GetPageImages(int pageNo, ImageDpi targetDpi);
    }
}
