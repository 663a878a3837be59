using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using BitMiracle.LibTiff.Classic;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using UiPath.DocumentUnderstanding.Digitizer;
using UiPath.DocumentUnderstanding.Digitizer.Digitization;
using UiPath.DocumentUnderstanding.Digitizer.Exceptions;
using UiPath.DocumentUnderstanding.Digitizer.Optimization;
using UiPath.DocumentUnderstanding.Digitizer.Optimization.Processors;
using UiPath.DocumentUnderstanding.Digitizer.Preprocessing;
using UiPath.DocumentUnderstanding.Digitizer.Reader;
using UiPath.DocumentUnderstanding.Digitizer.Splitting;
using UiPath.DocumentUnderstanding.Digitizer.Utils;
using Xunit;

namespace Enterprise.Tests.P432
{
#pragma warning disable CS0618 // the reader is obsolete, and still a public job of the part
    /// <summary>
    /// The digitizer's PDF jobs on made documents: reading pages, words and images, splitting PDF, TIFF and image
    /// documents into pages, rendering a page, and optimizing a document.
    /// </summary>
    public class DigitizerPdfTests
    {
        private static readonly WrappedStreamConfiguration Streams = WrappedStreamConfiguration.InMemoryStreamConfiguration;

        /// <summary>Pages of the given widths (792 points high) with a line of Helvetica text each.</summary>
        private static byte[] TextPdf(params (double width, string text)[] pages)
        {
            using (var document = new PdfDocument())
            {
                document.Info.Title = "Made";
                var font = new PdfDictionary(document);
                font.Elements.SetName("/Type", "/Font");
                font.Elements.SetName("/Subtype", "/Type1");
                font.Elements.SetName("/BaseFont", "/Helvetica");
                document.Internals.AddObject(font);
                foreach (var (width, text) in pages)
                {
                    var page = document.AddPage();
                    page.Width = XUnit.FromPoint(width);
                    page.Height = XUnit.FromPoint(792);
                    var fonts = new PdfDictionary(document);
                    fonts.Elements["/F1"] = font.Reference;
                    var resources = new PdfDictionary(document);
                    resources.Elements["/Font"] = fonts;
                    page.Elements["/Resources"] = resources;
                    page.Contents.AppendContent().CreateStream(Encoding.ASCII.GetBytes($"BT /F1 24 Tf 72 700 Td ({text}) Tj ET"));
                }

                return Save(document);
            }
        }

        /// <summary>A letter page with an 800 by 800 pixel picture painted in a 100 by 100 point square.</summary>
        private static byte[] ImagePdf()
        {
            using (var document = new PdfDocument())
            using (var picture = new Bitmap(800, 800))
            using (var png = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(picture))
                {
                    graphics.Clear(Color.White);
                    graphics.FillEllipse(Brushes.DarkRed, 100, 100, 600, 600);
                }

                picture.Save(png, ImageFormat.Png);
                var page = document.AddPage();
                page.Width = XUnit.FromPoint(612);
                page.Height = XUnit.FromPoint(792);
                using (var graphics = XGraphics.FromPdfPage(page))
                using (var image = XImage.FromStream(new MemoryStream(png.ToArray())))
                {
                    graphics.DrawImage(image, 50, 50, 100, 100);
                }

                return Save(document);
            }
        }

        private static byte[] Save(PdfDocument document)
        {
            using (var stream = new MemoryStream())
            {
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        private static byte[] Tiff(int pages)
        {
            using (var stream = new MemoryStream())
            {
                using (var tiff = BitMiracle.LibTiff.Classic.Tiff.ClientOpen("made", "w", stream, new TiffStream()))
                {
                    for (var page = 0; page < pages; page++)
                    {
                        tiff.SetField(TiffTag.IMAGEWIDTH, 16 + page);
                        tiff.SetField(TiffTag.IMAGELENGTH, 8);
                        tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                        tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                        tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                        tiff.SetField(TiffTag.COMPRESSION, Compression.LZW);
                        tiff.SetField(TiffTag.ROWSPERSTRIP, 8);
                        for (var row = 0; row < 8; row++)
                            tiff.WriteScanline(Enumerable.Repeat((byte)(row * 30), 16 + page).ToArray(), row);
                        tiff.WriteDirectory();
                    }
                }

                return stream.ToArray();
            }
        }

        private static string TempPdf(byte[] data)
        {
            var path = Path.Combine(Path.GetTempPath(), "p432-" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(path, data);
            return path;
        }

        private static string PageText(Stream pdf, int page = 0)
        {
            pdf.Seek(0, SeekOrigin.Begin);
            using (var document = new BitMiracle.Docotic.Pdf.PdfDocument(pdf, Streams.AsPdfOptions()))
                return document.GetPage(page).GetText(new BitMiracle.Docotic.Pdf.PdfTextExtractionOptions());
        }

        [Fact]
        public void Reader_reads_pages_words_and_images_extracts_pages_and_protects_the_copy()
        {
            var input = TempPdf(TextPdf((612, "Invoice 42"), (612, "Total 99")));
            var extracted = Path.ChangeExtension(input, ".part.pdf");
            var protectedFile = Path.ChangeExtension(input, ".protected.pdf");
            try
            {
                using (var reader = new DocoticPdfReader(input))
                {
                    Assert.Equal(2, reader.NumberOfPages);
                    Assert.Contains("Invoice 42", reader.GetPageText(1));
                    Assert.Contains("Total", reader.GetPageText(2, withFormatting: true));
                    Assert.True(reader.IsOwner());

                    // A letter page at 96 dpi: 8.5 x 11 inches.
                    var image = Assert.Single(reader.GetPageImages(1, ImageDpi.Low));
                    Assert.Equal(new Size(816, 1056), image.Size);

                    reader.ExtractPages(new[] { 1, 1, 0 }, extracted);
                    reader.SetNewPassword("user", "owner");
                    using (var protectedCopy = new MemoryStream())
                    {
                        reader.SaveChanges(protectedCopy);
                        File.WriteAllBytes(protectedFile, protectedCopy.ToArray());
                    }
                }

                using (var copy = new DocoticPdfReader(extracted))
                {
                    Assert.Equal(3, copy.NumberOfPages);
                    Assert.Contains("Total", copy.GetPageText(2));
                    Assert.Contains("Invoice", copy.GetPageText(3));
                }

                Assert.IsType<PdfException>(Assert.ThrowsAny<PdfException>(() => new DocoticPdfReader(protectedFile, "wrong")));
                using (var asUser = new DocoticPdfReader(protectedFile, "user"))
                {
                    Assert.Contains("Invoice", asUser.GetPageText(1));
                    Assert.False(asUser.IsOwner());
                }
            }
            finally
            {
                File.Delete(input);
                File.Delete(extracted);
                File.Delete(protectedFile);
            }
        }

        [Fact]
        public void Reader_extracts_pages_over_a_longer_file_without_keeping_its_old_bytes()
        {
            var input = TempPdf(TextPdf((612, "Invoice 42")));
            var extracted = Path.ChangeExtension(input, ".part.pdf");
            try
            {
                File.WriteAllBytes(extracted, Enumerable.Repeat((byte)'x', 1 << 20).ToArray());
                using (var reader = new DocoticPdfReader(input))
                    reader.ExtractPages(new[] { 0 }, extracted);

                Assert.EndsWith("%%EOF", File.ReadAllText(extracted).TrimEnd());
            }
            finally
            {
                File.Delete(input);
                File.Delete(extracted);
            }
        }

        [Fact]
        public void Reader_lists_embedded_images_and_refuses_what_is_no_pdf()
        {
            var withImage = TempPdf(ImagePdf());
            var notPdf = TempPdf(Encoding.ASCII.GetBytes("plain text, no document"));
            try
            {
                using (var reader = new DocoticPdfReader(withImage))
                {
                    var asset = Assert.Single(reader.GetImageAssets());
                    Assert.Equal(new Size(800, 800), asset.image.Size);
                    Assert.Equal(0, asset.pageNumber);
                }

                var error = Assert.Throws<PdfException>(() => new DocoticPdfReader(notPdf));
                Assert.Equal("Invalid input stream", error.Message);
            }
            finally
            {
                File.Delete(withImage);
                File.Delete(notPdf);
            }
        }

        [Fact]
        public void Splitter_splits_pdf_tiff_and_image_documents_into_pages()
        {
            var splitter = new DocoticDocumentSplitter(Streams);
            var pdf = TextPdf((612, "First"), (612, "Second"));

            Assert.Equal(2, splitter.GetPageCount(new MemoryStream(pdf), "application/pdf"));
            using (var second = splitter.GetPageFromStream(new MemoryStream(pdf), "application/pdf", 1))
            {
                Assert.Contains("Second", PageText(second));
                second.Seek(0, SeekOrigin.Begin);
                Assert.Equal(1, splitter.GetPageCount(second, "application/pdf"));
            }

            using (var document = new Content(new MemoryStream(pdf), "application/pdf", "doc", 0, true))
            {
                var pages = splitter.GetAllPages(document).ToList();
                Assert.Equal(new[] { "doc-page-0", "doc-page-1" }, pages.Select(page => page.ContentId));
                Assert.Contains("First", PageText(pages[0].Stream));
                pages.ForEach(page => page.Dispose());
            }

            var tiff = Tiff(3);
            Assert.Equal(3, splitter.GetPageCount(new MemoryStream(tiff), "image/TIFF"));
            using (var frame = splitter.GetPageFromStream(new MemoryStream(tiff), "image/tiff", 2))
            using (var image = Image.FromStream(frame))
            {
                Assert.Equal(18, image.Width);
                Assert.Equal(1, image.GetFrameCount(FrameDimension.Page));
            }

            using (var document = new Content(new MemoryStream(tiff), "image/tiff", "scan", 0, true))
                Assert.Equal(new[] { 16, 17, 18 }, splitter.GetAllPages(document).Select(page => Image.FromStream(page.Stream).Width));
            Assert.Equal(2, splitter.GetPagesFromTiff(new MemoryStream(tiff), 1, 2).Count);

            var png = new MemoryStream();
            Assert.Same(png, splitter.GetPageFromStream(png, "image/png", 0));
            Assert.Throws<ArgumentException>(() => splitter.GetPageFromStream(png, "image/png", 1));
            Assert.Throws<ArgumentException>(() => splitter.GetPageCount(png, "text/plain"));
        }

        [Fact]
        public void Renderer_draws_a_pdf_page_low_and_high_resolution()
        {
            var renderer = new DocoticPageRenderer(new MemoryStream(TextPdf((612, "Page"))), "c1", Streams, 0);
            using (var low = renderer.PreProcessLowResolutionBitmap())
            using (var high = renderer.PreProcessHighResolutionBitmap())
            {
                Assert.Equal(ResourceType.Pdf, low.Type);
                Assert.Equal(ImageFormat.Jpeg, high.ImageFormat);
                Assert.Equal(new Size(612, 792), low.OriginalImageSize);
                Assert.Equal(612, low.Bitmap.Width);
                Assert.Equal(1.0, low.Scale, 3);
                // 300 dpi is the most, and a letter page then stays within 3000 x 4000 pixels.
                Assert.Equal(300 / 72.0, high.Scale, 3);
                Assert.Equal(2550, high.Bitmap.Width);
            }
        }

        [Fact]
        public void Renderer_draws_images_within_the_page_size_and_refuses_unreadable_input()
        {
            using (var wide = new Bitmap(6000, 100))
            using (var bmp = new MemoryStream())
            {
                wide.Save(bmp, ImageFormat.Bmp);
                using (var result = new DocoticPageRenderer(bmp, "c2", Streams, 0).PreProcessHighResolutionBitmap())
                {
                    Assert.Equal(ResourceType.Image, result.Type);
                    Assert.Equal(ImageFormat.Jpeg, result.ImageFormat);
                    Assert.Equal(new Size(6000, 100), result.OriginalImageSize);
                    Assert.Equal(0.5, result.Scale, 3);
                    Assert.Equal(3000, result.Bitmap.Width);
                }
            }

            using (var small = new Bitmap(40, 30))
            using (var png = new MemoryStream())
            {
                small.Save(png, ImageFormat.Png);
                using (var result = new DocoticPageRenderer(png, "c3", Streams, 0).PreProcessLowResolutionBitmap())
                {
                    Assert.Equal(ImageFormat.Png, result.ImageFormat);
                    Assert.Equal(1.0, result.Scale);
                }
            }

            using (var huge = new Bitmap(10001, 1))
            using (var png = new MemoryStream())
            {
                huge.Save(png, ImageFormat.Png);
                Assert.Throws<InvalidImageSizeException>(() => new DocoticPageRenderer(png, "c4", Streams, 0).PreProcessLowResolutionBitmap());
            }

            var error = Assert.Throws<InvalidOperationException>(() =>
                new DocoticPageRenderer(new MemoryStream(Encoding.ASCII.GetBytes("neither")), "c5", Streams, 0).PreProcessLowResolutionBitmap());
            Assert.StartsWith("Unable to read input stream", error.Message);
        }

        [Fact]
        public void Optimizer_turns_too_wide_pages_into_images_shrinks_images_and_drops_the_information()
        {
            var wide = TextPdf((3000, "Wide"), (612, "Narrow"));
            using (var output = new MemoryStream())
            {
                PdfOptimizer.CreateOptimizedPdf(new MemoryStream(wide), output, ScalingConfiguration.Default, Streams.AsPdfOptions());
                using (var optimized = new BitMiracle.Docotic.Pdf.PdfDocument(output, Streams.AsPdfOptions()))
                {
                    Assert.Equal(2, optimized.PageCount);
                    Assert.Equal(2000, optimized.Pages[0].Width, 0);
                    Assert.Single(optimized.Pages[0].GetImages());
                    Assert.Equal(612, optimized.Pages[1].Width, 0);
                    Assert.Contains("Narrow", optimized.Pages[1].GetText(new BitMiracle.Docotic.Pdf.PdfTextExtractionOptions()));
                }

                output.Seek(0, SeekOrigin.Begin);
                Assert.DoesNotContain("/Title", Encoding.ASCII.GetString(output.ToArray()));
            }

            using (var output = new MemoryStream())
            {
                PdfOptimizer.CreateOptimizedPdf(new MemoryStream(ImagePdf()), output, ScalingConfiguration.NoScaling, Streams.AsPdfOptions());
                using (var optimized = new BitMiracle.Docotic.Pdf.PdfDocument(output, Streams.AsPdfOptions()))
                {
                    // Painted at 100 x 100 points: at most 160 x 160 pixels kept, as JPEG.
                    var image = optimized.Pages[0].GetPaintedImages().Single().Image;
                    Assert.Equal(160, image.Width);
                    Assert.Equal(BitMiracle.Docotic.Pdf.PdfImageCompression.Jpeg, image.Compression);
                }
            }
        }
    }
#pragma warning restore CS0618
}
