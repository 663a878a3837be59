using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tesseract;
using UiPath.Vision.Core.Shared.Engines;
using UiPath.Vision.Engines;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;
using Xunit;

namespace Enterprise.Tests.P403
{
    public class TesseractLegacyEngineTests
    {
        static TesseractLegacyEngineTests()
        {
            // The engine finds its languages once, from the tessdata folder beside the assemblies.
            var tessdata = Path.Combine(ContentFolderResolver.ContentFolder, "tessdata");
            Directory.CreateDirectory(tessdata);
            File.WriteAllBytes(Path.Combine(tessdata, "eng.traineddata"), new byte[0]);
        }

        private class FakeTesseract : ITesseractLegacyExternalEngine
        {
            public TesseractLegacyResult Result = new TesseractLegacyResult("text", string.Empty, null);
            public bool FailInitialize;
            public string DataPath, Language;
            public GoogleOptions Options;
            public VisionImage Image;
            public bool Initialized { get; private set; }

            public void Initialize(string dataPath, string language, bool extractWords)
            {
                if (FailInitialize) throw new TesseractException("no data");
                DataPath = dataPath;
                Language = language;
                Initialized = true;
            }

            public void Preprocess(GoogleOptions options) => Options = options;

            public TesseractLegacyResult Recognize(VisionImage image)
            {
                Image = image;
                return Result;
            }

            public void Dispose() { }
        }

        private static Bitmap White()
        {
            var image = new Bitmap(8, 8);
            image.SetResolution(96, 96);
            using (var g = Graphics.FromImage(image)) g.Clear(Color.White);
            return image;
        }

        [Fact]
        public async Task Scrape_GroupsCharactersIntoWordsWithFontsAndConfidence()
        {
            var fake = new FakeTesseract
            {
                Result = new TesseractLegacyResult("Hi yo\n",
                    "<div class='ocr_page'><span class='ocrx_word' title='bbox 0 0 20 10; x_font Arial_Bold; x_fsize 12'>Hi</span>" +
                    "<span class='ocrx_word' title='bbox 30 0 50 10; x_font Arial; x_fsize 11'>yo</span></div>",
                    new[]
                    {
                        new TesseractCharacter("H", 90, new Rectangle(0, 0, 10, 10)),
                        new TesseractCharacter("i", 80, new Rectangle(10, 0, 10, 10)),
                        new TesseractCharacter(" ", 0, new Rectangle()),
                        new TesseractCharacter("y", 70, new Rectangle(30, 0, 10, 10)),
                        new TesseractCharacter("o", 60, new Rectangle(40, 0, 10, 10)),
                        new TesseractCharacter(" ", 0, new Rectangle()),
                    }),
            };
            using (var engine = new TesseractLegacyEngine(fake))
            {
                var output = await engine.ScrapeAsync(White(), new OCROptions { ExtractWords = true, Language = "en" }, CancellationToken.None);

                Assert.Equal("eng", fake.Language);
                Assert.EndsWith("tessdata", fake.DataPath);
                Assert.Equal("Hi yo\n", output.Text);
                // The blank separators are left out of the page's confidence.
                Assert.Equal(75, output.Confidence);
                Assert.Equal(new[] { "Hi", "yo" }, output.Words.Select(w => w.Text));
                Assert.Equal(85, output.Words.First().Confidence);
                Assert.Equal(new RectangleF(0, 0, 20, 10), output.Words.First().Box);

                var characters = output.Characters.ToList();
                Assert.Equal("Hi yo", new string(characters.Select(c => c.Character).ToArray()));
                Assert.Equal("Arial Bold", characters[0].FontFamily);
                Assert.Equal(12, characters[0].FontSize);
                Assert.Equal(new RectangleF(10, 0, 10, 10), characters[1].Box);
                // The space between the words spans them and takes their mean confidence.
                Assert.Equal(RectangleF.FromLTRB(10, 0, 40, 10), characters[2].Box);
                Assert.Equal(75, characters[2].Confidence);
            }
        }

        [Fact]
        public async Task Scrape_AppliesEngineOptionsAndInvertsTheImage()
        {
            var fake = new FakeTesseract();
            using (var engine = new TesseractLegacyEngine(fake))
            {
                var output = await engine.ScrapeAsync(White(), new OCROptions { EngineOptions = "{\"AllowedCharacters\":\"0123456789\",\"Invert\":true}" }, CancellationToken.None);

                Assert.Equal("text", output.Text);
                Assert.Null(output.Words);
                Assert.Equal("0123456789", fake.Options.AllowedCharacters);
                using (var ms = new MemoryStream(fake.Image.ImageData))
                using (var sent = new Bitmap(ms))
                    Assert.Equal(0, sent.GetPixel(3, 3).R);
            }
        }

        [Fact]
        public async Task Scrape_LanguageWithoutData_IsRefused()
        {
            using (var engine = new TesseractLegacyEngine(new FakeTesseract()))
            {
                var e = await Assert.ThrowsAsync<OCRException>(() => engine.ScrapeAsync(White(), new OCROptions { Language = "deu" }, CancellationToken.None));
                Assert.Equal(OCRResultCode.NO_OCR_MODEL_DATA, e.ResultCode);
            }
        }

        [Fact]
        public async Task Scrape_EngineThatCannotStart_FailsInitialization()
        {
            using (var engine = new TesseractLegacyEngine(new FakeTesseract { FailInitialize = true }))
            {
                var e = await Assert.ThrowsAsync<OCRException>(() => engine.ScrapeAsync(White(), new OCROptions(), CancellationToken.None));
                Assert.Equal(OCRResultCode.ENGINE_INITIALIZE_FAILED, e.ResultCode);
            }
        }
    }
}
