extern alias P084;

using System;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using P084::UiPath.TorvaVio.Data;
using P084::UiPath.TorvaVio.Data.DocumentModel;
using P084::UiPath.TorvaVio.Digitization;
using P084::UiPath.TorvaVio.Digitization.Tokenization;
using P084::UiPath.TorvaVio.Digitization.OCR;
using P084::UiPath.TorvaVio.Digitization.Tokenization.HeaderAndFooter;
using P084::UiPath.TorvaVio.Digitization.Tokenization.PlainText;
using P084::UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.OCR;
using UiPath.TorvaVio.OCR.TableDetection;
using Xunit;

namespace Enterprise.Tests.P313
{
    /// <summary>An OCR engine as an OCR activity hands one in: it reads the given words, one character box each 20 px.</summary>
    internal sealed class WordsOcrEngine : IOcrEngine
    {
        private readonly (string Text, float Left, float Top)[] _words;
        public int Calls;

        public WordsOcrEngine(params (string Text, float Left, float Top)[] words) => _words = words;

        public Task<OcrResult> Execute(OcrImage ocrImage, CancellationToken token)
        {
            Interlocked.Increment(ref Calls);
            var characters = _words.SelectMany((w, i) => w.Text.Select((c, j) =>
                new OcrCharacter(c, w.Top, w.Left + 20 * j, 18, 24, i, new OcrContext(0.9f)))).ToImmutableArray();
            var words = _words.Select(w => new OcrWord(w.Text,
                UiPath.DocumentProcessing.Contracts.Box.CreateUnchecked(w.Top, w.Left, 20 * w.Text.Length, 24), null)).ToImmutableArray();
            var size = ocrImage.OriginalImageSize;
            return Task.FromResult(new OcrResult(characters, words, 0.9f, size.Width, size.Height, 0));
        }
    }

    internal sealed class FailingOcrEngine : IOcrEngine
    {
        public Task<OcrResult> Execute(OcrImage ocrImage, CancellationToken token) => throw new InvalidOperationException("engine down");
    }

    internal static class Digitized
    {
        public static async Task<Content> Text(string documentId, string text) =>
            await Content.CreateContentFromStreamAsync(new OperationContext(documentId, CancellationToken.None),
                new MemoryStream(Encoding.UTF8.GetBytes(text)), "text/plain");

        public static async Task<Content> WhitePng(string documentId, int width, int height)
        {
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.White);
                bitmap.Save(stream, ImageFormat.Png);
                return await Content.CreateContentFromStreamAsync(new OperationContext(documentId, CancellationToken.None), stream, "image/png");
            }
        }

        /// <summary>
        /// The digitizer's own tokenizers behind its PDF licence gate (see the licence test below): the OCR
        /// tokenizer with the OCR table detector, the plain text tokenizer and the header and footer
        /// post-processor, run page by page as <see cref="DocumentDigitizer"/> runs them.
        /// </summary>
        public static async Task<TokenizedDocument> Digitize(Content content, IOcrEngine engine = null)
        {
            var tokenizer = new ContentTokenizer(
                new ITokenizer[] { new OcrTokenizer(engine ?? new WordsOcrEngine(), new OcrTableDetector()), new PlainTextTokenizer() },
                new IPostProcessor[] { new HeaderAndFooterProcessor() });
            var pages = await Task.WhenAll(tokenizer.GetTokenPages(content, CancellationToken.None).Select(p => p.Task));
            return await tokenizer.TokenizeAsync(pages.ToImmutableArray(), content, CancellationToken.None);
        }

        public static async Task<(TokenizedDocument Document, string Text)> PlainText(string documentId, string text)
        {
            var document = await Digitize(await Text(documentId, text));
            return (document, PlainTextRender.Render(document));
        }
    }

    public class DigitizationTests
    {
        [Fact]
        public async Task Plain_text_is_split_into_pages_on_two_blank_lines_and_rendered_back()
        {
            var engine = new WordsOcrEngine();
            var document = await Digitized.Digitize(await Digitized.Text("doc1", "Invoice number 42\nTotal due\n\n\nSecond page words"), engine);

            Assert.Equal("doc1", document.DocumentId);
            Assert.Equal("text/plain", document.ContentType);
            Assert.Equal(2, document.Pages.Length);
            Assert.Equal(0, engine.Calls);
            Assert.Equal(new[] { "Invoice", "number", "42", "Total", "due" }, document.Pages[0].GetWordsInSections().Select(w => w.Text));
            Assert.Equal(new[] { "Second", "page", "words" }, document.Pages[1].GetWordsInSections().Select(w => w.Text));

            var text = PlainTextRender.Render(document);
            foreach (var word in document.Pages.SelectMany(p => p.GetWordsInSections()))
                Assert.Equal(word.Text, text.Substring(word.IndexInText, word.Text.Length));
            Assert.True(document.Pages[1].IndexInText > document.Pages[0].IndexInText + document.Pages[0].TextLength - 1);
        }

        [Fact]
        public async Task A_blank_page_is_read_with_no_height()
        {
            var (document, _) = await Digitized.PlainText("doc3", "first page\n\n\n \n\n\nthird page");

            Assert.Equal(new[] { 1.0, 0, 1 }, document.Pages.Select(p => p.Size.Height));
        }

        [Fact]
        public async Task Page_numbers_at_the_foot_of_each_page_are_kept_as_footers()
        {
            var document = await Digitized.Digitize(await Digitized.Text("doc2",
                "Dear customer\nyour order has shipped today\n\nPage 1\n\n\nThank you\nfor your order with us\n\nPage 2"));

            Assert.Equal(2, document.Pages.Length);
            var footer = document.Pages[1].Sections.Last();
            Assert.Equal(UiPath.DocumentProcessing.Contracts.Dom.SectionType.Footer, footer.Type);
            Assert.Equal(new[] { "Page", "2" }, footer.WordGroups.SelectMany(g => g.Words).Select(w => w.Text));
            Assert.Equal(UiPath.DocumentProcessing.Contracts.Dom.SectionType.Paragraph, document.Pages[1].Sections.First().Type);
        }

        [Fact]
        public async Task An_image_is_read_by_the_handed_in_ocr_engine()
        {
            var engine = new WordsOcrEngine(("INVOICE", 40, 30), ("42", 240, 30), ("Total", 40, 120));
            var document = await Digitized.Digitize(await Digitized.WhitePng("img1", 400, 300), engine);

            Assert.Equal(1, engine.Calls);
            var page = Assert.Single(document.Pages);
            Assert.Equal(ProcessingSource.Ocr, page.ProcessingSource);
            Assert.Equal(400, page.Size.Width, 0);
            Assert.Equal(300, page.Size.Height, 0);
            var words = page.GetWordsInSections();
            Assert.Equal(new[] { "INVOICE", "42", "Total" }, words.Select(w => w.Text));
            Assert.Equal(40, words[0].Box.Left, 0);
            Assert.Equal(30, words[0].Box.Top, 0);
            Assert.Equal(0.9f, words[0].OcrConfidence, 2);
        }

        [Fact]
        public async Task An_ocr_failure_names_the_document_that_failed()
        {
            var content = await Digitized.WhitePng("broken-scan", 100, 100);
            var error = await Assert.ThrowsAnyAsync<Exception>(() => Digitized.Digitize(content, new FailingOcrEngine()));
            var tokenization = error as TokenizationException ?? error.InnerException as TokenizationException;
            Assert.NotNull(tokenization);
            Assert.Contains("broken-scan", tokenization.Message);
        }

        [Fact]
        public async Task The_digitizer_stops_at_the_pdf_library_licence_check()
        {
            // The digitizer always builds its PDF tokenizer, whose first use loads the PDF library's
            // licence data; that data is not in the sources, so no content gets past the check here.
            var content = await Digitized.Text("d", "a b c");
            var error = Assert.ThrowsAny<TypeInitializationException>(() => new DocumentDigitizer(content, new WordsOcrEngine(), 1, false, CancellationToken.None));
            Assert.Contains("PdfTokenizer", error.TypeName);
            Assert.Contains("PdfLicenseManager", error.InnerException.ToString());
        }

        [Fact]
        public async Task Content_that_no_tokenizer_reads_is_refused()
        {
            var tokenizer = new ContentTokenizer(new ITokenizer[] { new PlainTextTokenizer() }, new IPostProcessor[0]);
            var content = await Digitized.WhitePng("scan", 10, 10);
            var error = Assert.Throws<ArgumentException>(() => tokenizer.GetTokenPages(content, CancellationToken.None));
            Assert.Contains("Unsupported content type image/png", error.Message);
        }
    }
}
