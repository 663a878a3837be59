/*
 * Writes one page of stored content to a caller's stream: PDFs are rendered per page through
 * PdfHelper, and other content is copied whole.
 */
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.PDF;

namespace UiPath.TorvaVio.PositionBasedExtraction
{
    internal sealed class PageContentProvider
    {
        private readonly Content _content;

        public PageContentProvider(Content content)
        {
            _content = content;
        }

        public void WritePage(int page, System.IO.Stream output)
        {
            WritePage(_content, page, output);
        }

        private static void WritePage(Content content, int page, System.IO.Stream stream)
        {
            using var source = content.GetStream();
            if (content.ContentType == "application/pdf")
            {
                PdfHelper.DrawPageHighRes(source, page, stream);
            }
            else
            {
                // Rewinding before the copy sends the full content whatever page is asked for;
                // output is left open for the caller.
                source.Seek(0, System.IO.SeekOrigin.Begin);
                source.CopyTo(stream);
            }
        }
    }
}
