using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.OCR.Core;
using UiPath.OCR.Core.Model;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;
using Xunit;

namespace Enterprise.Tests.P337
{
    public class ScreenOCREngineTests
    {
        private class FakeService : IScreenOCRExternalEngine
        {
            public Func<IEnumerable<AnnotateImageResponse>> Respond;
            public string Endpoint, ApiKey, Language;
            public float MegaPixels;

            public Task<IEnumerable<AnnotateImageResponse>> RecognizeAsync(byte[] rawImage, float imageMegaPixels, string endpoint, string apiKey, string languageId, CancellationToken ct)
            {
                Endpoint = endpoint; ApiKey = apiKey; Language = languageId; MegaPixels = imageMegaPixels;
                return Task.FromResult(Respond());
            }
        }

        private static EntityAnnotation Annotation(string text, params int[] xy)
        {
            var vertices = new RepeatedField<Vertex>();
            for (var i = 0; i < xy.Length; i += 2) vertices.Add(new Vertex { X = xy[i], Y = xy[i + 1] });
            return new EntityAnnotation { Description = text, BoundingPoly = new BoundingPoly { Vertices = vertices } };
        }

        private static OCROptions Options(bool words, string language = null) => new OCROptions
        {
            ExtractWords = words,
            Language = language,
            EngineOptions = "{\"Endpoint\":\"http://127.0.0.1:1/ocr\",\"ApiKey\":\"k\"}",
        };

        [Fact]
        public async Task Scrape_ReturnsTextWordsAndCharacters_AndSendsSettings()
        {
            var service = new FakeService
            {
                Respond = () => new[]
                {
                    new AnnotateImageResponse
                    {
                        TextAnnotations = new RepeatedField<EntityAnnotation>
                        {
                            Annotation("Hi yo\n", 0, 0, 50, 0, 50, 10, 0, 10),
                            Annotation("Hi", 0, 0, 20, 0, 20, 10, 0, 10),
                            Annotation("yo", 30, 0, 50, 0, 50, 10, 30, 10),
                        },
                    },
                },
            };
            using (var engine = new ScreenOCREngine(service))
            {
                var output = await engine.ScrapeAsync(Images.New(1000, 500), Options(true, "de-DE"), CancellationToken.None);

                Assert.Equal("Hi yo\n", output.Text);
                Assert.Equal(new[] { "Hi", "yo" }, output.Words.Select(w => w.Text));
                Assert.Equal(new RectangleF(30, 0, 20, 10), output.Words.Last().Box);
                // Two characters and a trailing space per word, each carrying its word's index.
                Assert.Equal("Hi yo ", new string(output.Characters.Select(c => c.Character).ToArray()));
                Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, output.Characters.Select(c => c.WordIndex));
                Assert.Equal(new RectangleF(10, 0, 10, 10), output.Characters.ElementAt(1).Box);
            }
            Assert.Equal("http://127.0.0.1:1/ocr", service.Endpoint);
            Assert.Equal("k", service.ApiKey);
            Assert.Equal("de", service.Language);
            Assert.Equal(0.5f, service.MegaPixels);
        }

        [Fact]
        public async Task Scrape_WithoutWords_LeavesWordsOut()
        {
            var service = new FakeService { Respond = () => new[] { new AnnotateImageResponse { TextAnnotations = new RepeatedField<EntityAnnotation> { Annotation("x", 0, 0, 1, 0, 1, 1, 0, 1) } } } };
            using (var engine = new ScreenOCREngine(service))
            {
                var output = await engine.ScrapeAsync(Images.New(10, 10), Options(false), CancellationToken.None);
                Assert.Equal("x", output.Text);
                Assert.Null(output.Words);
                Assert.Null(output.Characters);
            }
        }

        [Fact]
        public async Task Scrape_TurnedWord_GivesCharactersUpwards()
        {
            // The first vertex is the text's top-left corner: here at the bottom, reading upwards.
            var word = Annotation("ab", 0, 20, 0, 0, 10, 0, 10, 20);
            var service = new FakeService { Respond = () => new[] { new AnnotateImageResponse { TextAnnotations = new RepeatedField<EntityAnnotation> { word, word } } } };
            using (var engine = new ScreenOCREngine(service))
            {
                var output = await engine.ScrapeAsync(Images.New(10, 10), Options(true), CancellationToken.None);
                var a = output.Characters.First();
                Assert.Equal(OCRRotation.Rotated90, a.Rotation);
                Assert.Equal(new RectangleF(0, 10, 10, 10), a.Box);
                Assert.Equal(new RectangleF(0, 0, 10, 10), output.Characters.ElementAt(1).Box);
            }
        }

        [Fact]
        public async Task Scrape_NoAnnotations_GivesEmptyOutput()
        {
            var service = new FakeService { Respond = () => new[] { new AnnotateImageResponse { TextAnnotations = new RepeatedField<EntityAnnotation>() } } };
            using (var engine = new ScreenOCREngine(service))
                Assert.Equal(string.Empty, (await engine.ScrapeAsync(Images.New(10, 10), Options(true), CancellationToken.None)).Text);
        }

        [Fact]
        public async Task Scrape_BadResponses_RaiseInvalidResponse()
        {
            var missing = new FakeService { Respond = () => new AnnotateImageResponse[0] };
            using (var engine = new ScreenOCREngine(missing))
            {
                var e = await Assert.ThrowsAsync<OCRException>(() => engine.ScrapeAsync(Images.New(10, 10), Options(false), CancellationToken.None));
                Assert.Equal(OCRResultCode.UiPathOCRErrorInvalidResponse, e.ResultCode);
            }

            var error = new FakeService { Respond = () => new[] { new AnnotateImageResponse { Error = new Status { Code = 3, Message = "bad image" } } } };
            using (var engine = new ScreenOCREngine(error))
            {
                var e = await Assert.ThrowsAsync<OCRException>(() => engine.ScrapeAsync(Images.New(10, 10), Options(false), CancellationToken.None));
                Assert.Equal(OCRResultCode.UiPathOCRErrorInvalidResponse, e.ResultCode);
                Assert.Equal("bad image", e.Message);
            }
        }

        [Fact]
        public async Task Scrape_ServiceFailure_IsWrappedInEngineErrorCode()
        {
            var failing = new FakeService { Respond = () => throw new InvalidOperationException("down") };
            using (var engine = new ScreenOCREngine(failing))
            {
                var e = await Assert.ThrowsAsync<OCRException>(() => engine.ScrapeAsync(Images.New(10, 10), Options(false), CancellationToken.None));
                Assert.Equal(OCRResultCode.UiPathOCRErrorRunningEngine, e.ResultCode);
                Assert.IsType<InvalidOperationException>(e.InnerException);
            }
        }

        [Fact]
        public async Task Scrape_CropsToFilterRegionAndScales()
        {
            var service = new FakeService { Respond = () => new[] { new AnnotateImageResponse() } };
            var options = Options(false);
            options.FilterRegion = new Rectangle(100, 100, 400, 300);
            options.Scale = 0.5;
            using (var engine = new ScreenOCREngine(service))
                await engine.ScrapeAsync(Images.New(1000, 1000), options, CancellationToken.None);
            // 400 x 300 halved: 200 x 150 pixels.
            Assert.Equal(0.03f, service.MegaPixels, 3);
        }
    }
}
