using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.OCR.Contracts;
using UiPath.OCR.Contracts.DataContracts;
using UiPath.OCR.Contracts.Extensions;
using Xunit;

namespace Enterprise.Tests.P311
{
    /// <summary>
    /// The engine activities and the scrape engines run in the workflow runtime and WPF, which don't
    /// run here; what they hand on (the legacy result, the words output) is plain conversion.
    /// </summary>
    public class ResultConversionTests
    {
        private static PointF[] Box(float left, float top, float right, float bottom) =>
            new[] { new PointF(left, top), new PointF(right, top), new PointF(right, bottom), new PointF(left, bottom) };

        [Fact]
        public void An_engine_result_survives_the_legacy_result_with_each_character_in_its_word()
        {
            var result = new OCRResult
            {
                Text = "ab c",
                Confidence = 80,
                SkewAngle = 1.5f,
                ImageHash = "hash",
                OCRCapabilities = new OCRCapabilities { CheckboxDetectionSupport = true },
                OcrModelInfo = new OcrModelInfo { ReleaseVersion = "1.0" },
                Words = new[]
                {
                    new Word { Text = "ab", Confidence = 90, TextType = TextType.Text, PolygonPoints = Box(0, 0, 20, 10),
                        Characters = new[] { new Character { Char = 'a', PolygonPoints = Box(0, 0, 10, 10), Style = FontStyles.Bold }, new Character { Char = 'b', PolygonPoints = Box(10, 0, 20, 10) } } },
                    new Word { Text = "c", PolygonPoints = Box(30, 0, 40, 10), Characters = new[] { new Character { Char = 'c', PolygonPoints = Box(30, 0, 40, 10), Rotation = OCRRotation.Rotated90 } } },
                },
            };

            var legacy = OcrActivityResult.FromOCRResult(result);
            Assert.Equal(new[] { 0, 0, 1 }, legacy.Characters.Select(c => c.WordIndex));
            Assert.Equal(new Rectangle(0, 0, 20, 10), legacy.Words.First().Rectangle);

            var back = legacy.AsOCRResult();

            Assert.Equal("ab c", back.Text);
            Assert.Equal(80, back.Confidence);
            Assert.Equal(1.5f, back.SkewAngle);
            Assert.Equal("hash", back.ImageHash);
            Assert.True(back.OCRCapabilities.CheckboxDetectionSupport);
            Assert.Equal("1.0", back.OcrModelInfo.ReleaseVersion);
            Assert.Equal(new[] { "ab", "c" }, back.Words.Select(w => w.Text));
            Assert.Equal(new[] { 'a', 'b' }, back.Words[0].Characters.Select(c => c.Char));
            Assert.Equal(FontStyles.Bold, back.Words[0].Characters[0].Style);
            Assert.Equal(OCRRotation.Rotated90, back.Words[1].Characters[0].Rotation);
            Assert.Equal(Box(10, 0, 20, 10), back.Words[0].Characters[1].PolygonPoints);
            Assert.Equal(Box(0, 0, 20, 10), back.Words[0].PolygonPoints);
        }

        [Fact]
        public void A_legacy_result_with_rectangles_only_gets_polygons_and_drops_characters_of_no_word()
        {
            var legacy = new OcrActivityResult("x y",
                new List<OCRWord> { new OCRWord { Text = "x", Rectangle = new Rectangle(1, 2, 3, 4) }, new OCRWord { Text = "y" } },
                characters: new List<OCRCharacter> { new OCRCharacter { Character = 'x', WordIndex = 0 }, new OCRCharacter { Character = '?' } });

            var result = legacy.AsOCRResult();

            Assert.Equal(Box(1, 2, 4, 6), result.Words[0].PolygonPoints);
            Assert.Equal(new[] { 'x' }, result.Words[0].Characters.Select(c => c.Char));
            Assert.Empty(result.Words[1].Characters);
        }

        [Fact]
        public void The_words_output_rounds_each_polygon_to_a_rectangle_and_falls_back_to_the_whole_text()
        {
            var words = new OCRResult { Text = "a b", Words = new[] { new Word { Text = "a", PolygonPoints = new[] { new PointF(1.4f, 2.6f), new PointF(5.6f, 2.6f), new PointF(5.6f, 7.5f), new PointF(1.4f, 7.5f) } } } }
                .ToWordsCollection().ToList();
            var noWords = new OCRResult { Text = "all", Words = new Word[0] }.ToWordsCollection().ToList();

            Assert.Equal(new KeyValuePair<Rectangle, string>(Rectangle.FromLTRB(1, 3, 6, 8), "a"), Assert.Single(words));
            Assert.Equal(new KeyValuePair<Rectangle, string>(Rectangle.Empty, "all"), Assert.Single(noWords));
        }
    }
}
