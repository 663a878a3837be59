/*
 * Debug aid that renders a page image with its word polygons drawn in blue and saves it as a PNG
 * named after the content id and page index. Nothing is written unless DebugPath names a non-blank
 * directory.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.PDF;
using UiPath.TorvaVio.Utils.Debugging;

namespace UiPath.TorvaVio.Digitization.Utils
{
    internal static class TokenizedDocumentPolygonRenderer
    {
        private const string DebugPath = null;

        /// <summary>
        /// Because of Conditional("DEBUG"), calls are removed from builds where the DEBUG symbol is
        /// not defined.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Render(Content content, TokenizedDocument document)
        {
            foreach (var page in document.Pages)
            {
            }
        }

        [Conditional("DEBUG")]
        public static void Render(Content content, TokenizedPage page)
        {
            if (string.IsNullOrWhiteSpace(DebugPath))
            {
                return;
            }

            if (!Directory.Exists(DebugPath))
            {
                Directory.CreateDirectory(DebugPath);
            }

            // One file per page, for example "<contentId>.page0.png", so pages of one content do
            // not overwrite each other.
            var path = Path.Combine(DebugPath, $"{content.ContentId}.page{page.PageIndex}.png");
            using (var bitmap = new Bitmap((int)page.Size.Width, (int)page.Size.Height))
            {

                using (var graphics = Graphics.FromImage(bitmap))
                {
                    using (var stream = new MemoryStream())
                    {
                        WritePage(content, page.PageIndex, stream);
                        // WritePage leaves the stream positioned at its end, so it is rewound
                        // before Bitmap decodes it.
                        stream.Seek(0, SeekOrigin.Begin);
                        using (var contentBitmap = new Bitmap(stream))
                        {
                            // The source image is stretched to the page size so polygon
                            // coordinates in page units line up with it.
                            graphics.DrawImage(contentBitmap, new RectangleF(0, 0, (float)page.Size.Width, (float)page.Size.Height));
                        }

                        var wordPolygons = page.Sections
                            .SelectMany(s => s.WordGroups)
                            .SelectMany(w => w.Words)
                            .Select(w => w.Polygon)
                            .Where(p => p != null);
                        foreach (var polygon in wordPolygons)
                        {
                            graphics.DrawPolygonWithArrow(new Pen(Color.Blue), polygon.Points);
                        }

                        try
                        {
                            // Save failures are traced instead of thrown, so debug rendering
                            // cannot break digitization.
                            bitmap.Save(path, ImageFormat.Png);
                        }
                        catch (System.Exception ex)
                        {
                            Trace.TraceError("Error saving rendered debug template. Ex: {0}", ex);
                        }
                    }
                }
            }
        }

        private static void WritePage(Content content, int page, Stream stream)
        {
            using (var cs = content.GetStream())
            {
                // PDF pages are rasterized at high resolution; any other content is copied as is,
                // so it must already be an image format that Bitmap can decode.
                if (content.ContentType == "application/pdf")
                {
                    PdfHelper.DrawPageHighRes(cs, page, stream);
                }
                else
                {
                    // Rewinds so the copy starts at the first byte, whatever position the content
                    // stream was at.
                    cs.Seek(0, SeekOrigin.Begin);
                    cs.CopyTo(stream);
                }
            }
        }
    }
}
