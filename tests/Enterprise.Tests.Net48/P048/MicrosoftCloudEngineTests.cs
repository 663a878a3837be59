using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ProjectOxford.Vision.Contract;
using UiPath.Vision.Engines;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;
using Xunit;
using Region = Microsoft.ProjectOxford.Vision.Contract.Region;

namespace Enterprise.Tests.P048
{
    public class MicrosoftCloudEngineTests
    {
        private class FakeService : IMicrosoftCloudExternalEngine
        {
            public OcrResults Result;
            public bool FailInitialize;
            public string ApiKey, Language;
            public long ImageLength;

            public void Initialize(string apiKey)
            {
                if (FailInitialize) throw new ArgumentException("no key");
                ApiKey = apiKey;
            }

            public Task<OcrResults> RecognizeTextAsync(Stream image, string language)
            {
                Language = language;
                ImageLength = image.Length;
                return Task.FromResult(Result);
            }
        }

        private static Word W(string text, int left, int top, int width, int height) =>
            new Word { Text = text, Rectangle = new Rect { Left = left, Top = top, Width = width, Height = height } };

        private static Bitmap Image(int width, int height)
        {
            var image = new Bitmap(width, height);
            image.SetResolution(96, 96);
            return image;
        }

        private static OCROptions Options(bool words) => new OCROptions { ExtractWords = words, EngineOptions = "{\"ApiKey\":\"key\"}" };

        [Fact]
        public async Task Scrape_BuildsTextByLineAndRegion_AndWordBoxes()
        {
            var service = new FakeService
            {
                Result = new OcrResults
                {
                    Orientation = "Up",
                    TextAngle = 0,
                    Regions = new[]
                    {
                        new Region { Lines = new[]
                        {
                            new Line { Words = new[] { W("Hello", 0, 0, 50, 10), W("you", 60, 0, 30, 10) } },
                            new Line { Words = new[] { W("Bye", 0, 20, 30, 10) } },
                        } },
                    },
                },
            };
            using (var engine = new MicrosoftCloudEngine(service))
            {
                var output = await engine.ScrapeAsync(Image(100, 100), Options(true), CancellationToken.None);

                var nl = Environment.NewLine;
                Assert.Equal("Hello you " + nl + "Bye " + nl + nl, output.Text);
                Assert.Equal(new[] { "Hello", "you", "Bye" }, output.Words.Select(w => w.Text));
                Assert.Equal(new RectangleF(60, 0, 30, 10), output.Words.ElementAt(1).Box);
                Assert.Equal("Hello you Bye ", new string(output.Characters.Select(c => c.Character).ToArray()));
                Assert.Equal(2, output.Characters.Last().WordIndex);
                Assert.Equal(new RectangleF(10, 0, 10, 10), output.Characters.ElementAt(1).Box);
            }
            Assert.Equal("key", service.ApiKey);
            Assert.Equal("unk", service.Language);
            Assert.True(service.ImageLength > 0);
        }

        [Fact]
        public async Task Scrape_TurnedPage_MapsBoxesBackOntoTheImage()
        {
            // Text whose top faces left: the service reads it on the page turned upright.
            var service = new FakeService
            {
                Result = new OcrResults
                {
                    Orientation = "Left",
                    TextAngle = 0,
                    Regions = new[] { new Region { Lines = new[] { new Line { Words = new[] { W("ab", 0, 0, 50, 10) } } } } },
                },
            };
            using (var engine = new MicrosoftCloudEngine(service))
            {
                var output = await engine.ScrapeAsync(Image(100, 200), Options(true), CancellationToken.None);

                Assert.Equal(new RectangleF(0, 150, 10, 50), output.Words.Single().Box);
                Assert.Equal(4, output.Words.Single().Polygon.Length);
                var a = output.Characters.First();
                Assert.Equal(OCRRotation.Rotate90, a.Rotation);
                // Reading upwards, the first character is at the bottom.
                Assert.Equal(200, a.Box.Bottom);
            }
        }

        [Fact]
        public async Task Scrape_AnswerWithoutTextAngle_ReadsTheTextUnskewed()
        {
            var service = new FakeService
            {
                Result = new OcrResults
                {
                    Orientation = "Up",
                    Regions = new[] { new Region { Lines = new[] { new Line { Words = new[] { W("ab", 10, 20, 50, 10) } } } } },
                },
            };
            using (var engine = new MicrosoftCloudEngine(service))
            {
                var output = await engine.ScrapeAsync(Image(100, 100), Options(true), CancellationToken.None);

                Assert.Equal("ab " + Environment.NewLine + Environment.NewLine, output.Text);
                Assert.Equal(new RectangleF(10, 20, 50, 10), output.Words.Single().Box);
            }
        }

        [Fact]
        public async Task Scrape_WithoutRegions_GivesEmptyOutput()
        {
            using (var engine = new MicrosoftCloudEngine(new FakeService()))
                Assert.Equal(string.Empty, (await engine.ScrapeAsync(Image(10, 10), Options(false), CancellationToken.None)).Text);
        }

        [Fact]
        public async Task Scrape_ClientThatCannotStart_FailsInitialization()
        {
            using (var engine = new MicrosoftCloudEngine(new FakeService { FailInitialize = true }))
            {
                var e = await Assert.ThrowsAsync<OCRException>(() => engine.ScrapeAsync(Image(10, 10), Options(false), CancellationToken.None));
                Assert.Equal(OCRResultCode.MicrosoftCloudEngineInitializationError, e.ResultCode);
            }
        }
    }
}
