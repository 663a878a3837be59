using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.IntelligentOCR.Digitization;
using UiPath.OCR.Contracts;
using UiPath.TorvaVio.OCR;
using Xunit;

namespace Enterprise.Tests.P265
{
#pragma warning disable CS0618 // the wrapper converts the obsolete activity result
    public class OcrEngineWrapperTests
    {
        private static OcrImage Page(int width, int height)
        {
            var stream = new MemoryStream();
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.White);
                bitmap.Save(stream, ImageFormat.Png);
            }
            stream.Position = 0;
            return new OcrImage(stream, "page", 0f);
        }

        private static OCRCharacter Char(char c, float left, float width, int confidence, OCRRotation rotation = OCRRotation.Rotate0) =>
            new OCRCharacter { Character = c, Box = new RectangleF(left, 20, width, 12), Confidence = confidence, FontSize = 11, Style = FontStyles.Bold, Rotation = rotation, WordIndex = 0 };

        [Fact]
        public async Task An_activity_result_becomes_the_page_result_with_its_context_in_the_original_size()
        {
            var words = new List<OCRWord>
            {
                new OCRWord { Text = "Hi", Rectangle = new Rectangle(10, 20, 16, 12), PolygonPoints = new[] { new PointF(10, 20), new PointF(26, 20), new PointF(26, 32), new PointF(10, 32) } },
                new OCRWord { Text = "bad", Rectangle = new Rectangle(40, 20, 24, 12), PolygonPoints = new[] { new PointF(40, 20), new PointF(64, 20) } },
            };
            var characters = new List<OCRCharacter>
            {
                Char('H', 10, 8, 85, OCRRotation.Rotate90), Char('i', 18, 8, 150, OCRRotation.Unknown), Char('x', 30, 0, 50), Char('y', 34, 4, -5),
            };
            var activityResult = new OcrActivityResult("Hi bad", words, 120, 1.5f, characters);
            Image seen = null;
            var engine = new ExtendedOcrEngineActivityWrapper((image, token) => { seen = image; return Task.FromResult(activityResult); });

            using (var page = Page(200, 100))
            {
                var result = await engine.Execute(page, CancellationToken.None);

                Assert.Same(page.HighRes, seen);
                Assert.Equal((200f, 100f, 1f, 1.5f), (result.Width, result.Height, result.Confidence, result.SkewAngle));
                Assert.Equal("Hiy", new string(result.Characters.Select(c => c.Char).ToArray()));
                var h = result.Characters[0];
                Assert.Equal((20f, 10f, 8f, 12f, 0), (h.Top, h.Left, h.Width, h.Height, h.WordIndex));
                Assert.Equal(0.85, h.Context.Confidence, 5);
                Assert.Equal((11f, FontStyles.Bold, Rotation.Rotate90), (h.Context.FontSize, h.Context.FontStyle, h.Context.Rotation));
                Assert.Equal((1f, Rotation.Unknown), (result.Characters[1].Context.Confidence, result.Characters[1].Context.Rotation));
                Assert.Equal(0f, result.Characters[2].Context.Confidence);

                Assert.Equal(new[] { "Hi", "bad" }, result.Words.Select(w => w.Text));
                Assert.Equal((20d, 10d, 16d, 12d), (result.Words[0].Box.Top, result.Words[0].Box.Left, result.Words[0].Box.Width, result.Words[0].Box.Height));
                Assert.Equal(4, result.Words[0].Polygon.Points.Length);
                Assert.Null(result.Words[1].Polygon);
            }
        }

        [Fact]
        public async Task Characters_without_any_context_get_none_and_missing_words_give_an_empty_list()
        {
            var characters = new List<OCRCharacter>
            {
                new OCRCharacter { Character = 'a', Box = new RectangleF(5, 5, 6, 10) },
                new OCRCharacter { Character = 'b', Box = new RectangleF(12, 5, 0, 10), Confidence = 90 },
            };
            var engine = new ExtendedOcrEngineActivityWrapper((image, token) => Task.FromResult(new OcrActivityResult(characters: characters)));

            using (var page = Page(50, 30))
            {
                var result = await engine.Execute(page, CancellationToken.None);

                Assert.Same(OcrContext.None, Assert.Single(result.Characters).Context);
                Assert.Empty(result.Words);
            }
        }

        [Fact]
        public async Task Word_rectangles_are_split_evenly_into_characters_and_empty_ones_are_dropped()
        {
            var words = new[]
            {
                new KeyValuePair<Rectangle, string>(new Rectangle(10, 20, 50, 10), "hello"),
                new KeyValuePair<Rectangle, string>(new Rectangle(70, 20, 0, 10), "gone"),
                new KeyValuePair<Rectangle, string>(new Rectangle(80, 22, 20, 8), "ok"),
            };
            var engine = new BasicOcrEngineActivityWrapper((image, token) => Task.FromResult<IEnumerable<KeyValuePair<Rectangle, string>>>(words));

            using (var page = Page(120, 40))
            {
                var result = await engine.Execute(page, CancellationToken.None);

                Assert.Equal((1f, 120f, 40f, 0f), (result.Confidence, result.Width, result.Height, result.SkewAngle));
                Assert.Equal("hellook", new string(result.Characters.Select(c => c.Char).ToArray()));
                Assert.Equal(new[] { 10f, 20f, 30f, 40f, 50f, 80f, 90f }, result.Characters.Select(c => c.Left));
                Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 1 }, result.Characters.Select(c => c.WordIndex));
                Assert.All(result.Characters.Take(5), c => Assert.Equal((20f, 10f, 10f), (c.Top, c.Width, c.Height)));

                Assert.Equal(new[] { "hello", "ok" }, result.Words.Select(w => w.Text));
                var box = result.Words[1].Box;
                Assert.Equal((22d, 80d, 20d, 8d), (box.Top, box.Left, box.Width, box.Height));
                Assert.Equal(new[] { new PointF(80, 22), new PointF(100, 22), new PointF(100, 30), new PointF(80, 30) }, result.Words[1].Polygon.Points);
            }
        }

        [Fact]
        public async Task A_cancelled_recognition_does_not_call_the_engine()
        {
            var called = false;
            var engine = new BasicOcrEngineActivityWrapper((image, token) => { called = true; return Task.FromResult(Enumerable.Empty<KeyValuePair<Rectangle, string>>()); });

            using (var page = Page(10, 10))
            {
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => engine.Execute(page, new CancellationToken(true)));
            }

            Assert.False(called);
        }
    }
#pragma warning restore CS0618
}
