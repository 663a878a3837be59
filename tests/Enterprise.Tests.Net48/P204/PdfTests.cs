extern alias P084;

using System;
using System.Collections.Immutable;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P313;
using P084::UiPath.TorvaVio.Data;
using P084::UiPath.TorvaVio.Data.Extraction;
using P084::UiPath.TorvaVio.Data.Providers.Memory;
using P084::UiPath.TorvaVio.PDF;
using P084::UiPath.TorvaVio.PDF.Optimization;
using P084::UiPath.TorvaVio.PDF.Optimization.Processors;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.PDF;
using Xunit;

namespace Enterprise.Tests.P204
{
    public class PdfTests
    {
        private static readonly ImmutableArray<Box> s_words = ImmutableArray.Create(Box.CreateUnchecked(10, 10, 40, 12), Box.CreateUnchecked(10, 60, 40, 12));

        private static Task<Content> Pdf(string id) =>
            Content.CreateContentFromStreamAsync(new OperationContext(id, CancellationToken.None), new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF")), "application/pdf");

        [Fact]
        public async Task The_optimized_pdf_is_built_only_behind_the_pdf_library_licence()
        {
            var original = await Pdf("doc1");
            var store = new MemoryContentProvider(original, (ExtractedData)null, null, null, "text");
            var builder = new DefaultOptimizedPdfBuilder(store, new IProcessor[] { new PdfProcessor(), new ImageProcessor() });

            // The licence data of the PDF library is not in the sources: the check refuses before
            // the original is read, and nothing is stored.
            var error = await Assert.ThrowsAnyAsync<Exception>(() => builder.GenerateOptimizedPdf(new OperationContext("doc1", CancellationToken.None)));
            Assert.Contains("PdfLicenseManager", error.ToString());
            Assert.False(store.HasOptimizedPdf(new OperationContext("doc1", CancellationToken.None)));
        }

        [Fact]
        public async Task The_table_dispatcher_refuses_pages_it_cannot_draw()
        {
            // The table recognizer is handed in by the validation station (part 321); every page
            // here is refused before it would be called.
            var dispatcher = new PdfTableProcessingDispatcher(null);
            var tokens = new PageTokens(1, s_words, ProcessingSource.Ocr, "c");

            var image = await Digitized.WhitePng("scan", 20, 20);
            var text = await Digitized.Text("t", "text");
            var pdf = await Pdf("p");

            Assert.Contains("Invalid page number", Assert.Throws<ArgumentException>(() => dispatcher.Process(image, tokens, ImmutableArray<Box>.Empty)).Message);
            Assert.Throws<InvalidOperationException>(() => dispatcher.Process(text, tokens, ImmutableArray<Box>.Empty));
            Assert.Contains("PdfLicenseManager", Assert.ThrowsAny<Exception>(() => dispatcher.Process(pdf, tokens, ImmutableArray<Box>.Empty)).ToString());
        }

        [Fact]
        public void Only_pages_wider_than_the_target_and_its_tolerance_are_scaled_down_to_the_target()
        {
            var scaling = new DocumentScaling(new ScalingConfiguration(1000, 100));
            using (var wide = new Bitmap(2000, 10))
            using (var near = new Bitmap(1100, 10))
            {
                Assert.Equal(0.5f, scaling.DetermineBestScale(wide));
                Assert.Equal(1f, scaling.DetermineBestScale(near));
            }
            using (var scan = new Bitmap(8000, 1))
                Assert.Equal(0.25f, new DocumentScaling(ScalingConfiguration.Default).DetermineBestScale(scan));
        }

        [Fact]
        public void A_box_on_a_page_turned_half_round_is_measured_from_the_opposite_edges()
        {
            byte[] bytes;
            using (var made = new PdfSharp.Pdf.PdfDocument())
            using (var stream = new MemoryStream())
            {
                var page = made.AddPage();
                page.Width = PdfSharp.Drawing.XUnit.FromPoint(600);
                page.Height = PdfSharp.Drawing.XUnit.FromPoint(800);
                page.Rotate = 180;
                made.Save(stream, false);
                bytes = stream.ToArray();
            }

            using (var pdf = new BitMiracle.Docotic.Pdf.PdfDocument(new MemoryStream(bytes), null))
            {
                var box = PdfHelper.ToBox(new BitMiracle.Docotic.Pdf.PdfRectangle(10, 20, 30, 40), pdf.Pages[0], new BitMiracle.Docotic.Pdf.PdfRectangle(0, 0, 600, 800));

                Assert.Equal((740d, 560d), (box.Top, box.Left));
            }
        }
    }
}
