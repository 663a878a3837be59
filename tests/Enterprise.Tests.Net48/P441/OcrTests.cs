using System;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.OCR;
using UiPath.TorvaVio.OCR.OMR;
using Xunit;

namespace Enterprise.Tests.P441
{
    public class OcrTests
    {
        private const char Unchecked = (char)9744;
        private const char Checked = (char)9746;

        private static Bitmap White(int width, int height)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (var graphics = Graphics.FromImage(bitmap))
                graphics.Clear(Color.White);
            return bitmap;
        }

        private static void DrawBox(Graphics graphics, int left, int top, int width, int height, bool ticked)
        {
            graphics.FillRectangle(Brushes.Black, left, top, width, 2);
            graphics.FillRectangle(Brushes.Black, left, top + height - 2, width, 2);
            graphics.FillRectangle(Brushes.Black, left, top, 2, height);
            graphics.FillRectangle(Brushes.Black, left + width - 2, top, 2, height);
            if (ticked)
                graphics.FillRectangle(Brushes.Black, left + width / 2 - 3, top + height / 2 - 3, 6, 6);
        }

        private static MemoryStream Png(Bitmap bitmap)
        {
            var stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            return stream;
        }

        private static OcrCharacter Character(char c, float left, float top, float confidence) =>
            new OcrCharacter(c, top, left, 20, 24, 0, new OcrContext(confidence));

        /// <summary>A line of text-sized characters far from the boxes, which sets the expected checkbox size.</summary>
        private static ImmutableArray<OcrCharacter> TextLine() =>
            Enumerable.Range(0, 8).Select(i => Character('a', 50 + 22 * i, 300, 0.9f)).ToImmutableArray();

        [Fact]
        public void Checkboxes_on_the_page_are_added_to_the_characters_as_ballot_boxes()
        {
            using (var page = White(500, 400))
            {
                using (var graphics = Graphics.FromImage(page))
                {
                    DrawBox(graphics, 100, 100, 30, 30, ticked: false);
                    DrawBox(graphics, 250, 100, 30, 30, ticked: true);
                }

                using (var input = Png(page))
                using (var image = new OcrImage(input, "page-1", ProcessingSource.BasicTextJson))
                {
                    Assert.Equal(new Size(500, 400), image.OriginalImageSize);
                    Assert.Equal(0f, image.SkewAngle);

                    var characters = image.ApplyCheckboxes(new OcrResult(TextLine(), default, 0.9f, 500, 400, 0));

                    Assert.Equal(10, characters.Length);
                    var boxes = characters.Where(c => c.Char == Unchecked || c.Char == Checked).OrderBy(c => c.Left).ToList();
                    Assert.Equal(new[] { Unchecked, Checked }, boxes.Select(c => c.Char));
                    Assert.All(boxes, b => Assert.Equal(-1, b.WordIndex));
                    Assert.InRange(boxes[0].Left, 90, 105);
                    Assert.InRange(boxes[0].Top, 95, 105);
                }
            }
        }

        [Fact]
        public void A_confident_character_over_a_rectangular_box_is_kept_and_a_doubtful_one_is_replaced()
        {
            using (var page = White(500, 400))
            {
                using (var graphics = Graphics.FromImage(page))
                {
                    DrawBox(graphics, 100, 100, 30, 38, ticked: false);
                    DrawBox(graphics, 300, 100, 30, 38, ticked: false);
                }

                using (var input = Png(page))
                using (var image = new OcrImage(input, "page-1", 0f))
                {
                    var line = TextLine()
                        .Add(Character('x', 78, 107, 0.9f)).Add(Character('O', 105, 107, 0.9f)).Add(Character('y', 132, 107, 0.9f))
                        .Add(Character('x', 278, 107, 0.9f)).Add(Character('O', 305, 107, 0.3f)).Add(Character('y', 332, 107, 0.9f));

                    var characters = image.ApplyCheckboxes(new OcrResult(line, default, 0.9f, 500, 400, 0));

                    Assert.Contains(characters, c => c.Char == 'O' && c.Left == 105);
                    Assert.DoesNotContain(characters, c => c.Char == 'O' && c.Left == 305);
                    var box = Assert.Single(characters, c => c.Char == Unchecked);
                    Assert.InRange(box.Left, 290, 305);
                }
            }
        }

        [Fact]
        public void A_page_without_checkboxes_keeps_its_characters()
        {
            using (var page = White(300, 200))
            using (var input = Png(page))
            using (var image = new OcrImage(input, "page-1", 0f))
            {
                var line = TextLine();
                Assert.Equal(line, image.ApplyCheckboxes(new OcrResult(line, default, 0.9f, 300, 200, 0)));
            }
        }

        [Fact]
        public void A_pdf_page_is_not_rendered_without_the_pdf_library_licence()
        {
            var pdf = new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n"));
            using (var image = new OcrImage(pdf, "page-1", 0f))
            {
                var error = Assert.Throws<InvalidOperationException>(() => image.Original);
                Assert.StartsWith("Unable to read input stream", error.Message);
                Assert.Contains("checkHeader = True", error.Message);
            }
        }

        [Fact]
        public void The_ocr_result_gets_an_empty_word_list_when_none_is_given()
        {
            var result = new OcrResult(ImmutableArray<OcrCharacter>.Empty, default, 1, 10, 10, 0);
            Assert.Empty(result.Words);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void A_single_cut_out_box_is_found_and_its_tick_read(bool ticked)
        {
            using (var region = White(60, 60))
            {
                using (var graphics = Graphics.FromImage(region))
                    DrawBox(graphics, 10, 10, 40, 40, ticked);

                var checkbox = ShredCheckboxDetector.DetectCheckbox(region);

                Assert.NotNull(checkbox);
                Assert.Equal(ticked, checkbox.IsChecked);
                Assert.Equal(4, checkbox.CornerPoints.Count);
            }
        }

        [Fact]
        public void A_cut_out_region_without_a_box_gives_none()
        {
            using (var region = White(60, 60))
            {
                using (var graphics = Graphics.FromImage(region))
                    graphics.FillEllipse(Brushes.Black, 10, 10, 40, 40);

                Assert.Null(ShredCheckboxDetector.DetectCheckbox(region));
            }
        }

        [Fact]
        public void Boxes_are_rotated_about_the_centre_only_for_a_skew_that_is_not_small()
        {
            var character = new OcrCharacter('a', 40, 30, 10, 20, 0, new OcrContext(1));
            using (var small = RotationMatrix.CreateRotationMatrix(90, true, new PointF(50, 50)))
            {
                var box = small.RotateOcrCharacterAndReturnBox(character, RotationType.Clockwise);
                Assert.Equal((40d, 30d, 10d, 20d), (box.Top, box.Left, box.Width, box.Height));
            }

            using (var large = RotationMatrix.CreateRotationMatrix(90, false, new PointF(50, 50)))
            {
                var box = large.RotateOcrCharacterAndReturnBox(character, RotationType.Clockwise);
                Assert.Equal(20, box.Width, 3);
                Assert.Equal(10, box.Height, 3);
                Assert.Equal(40, box.Left, 3);
                Assert.Equal(30, box.Top, 3);
            }
        }
    }
}
