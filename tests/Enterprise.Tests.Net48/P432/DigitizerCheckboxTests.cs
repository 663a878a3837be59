using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Checkboxes;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.RawData;
using Xunit;

namespace Enterprise.Tests.P432
{
    public class DigitizerCheckboxTests
    {
        private static Bitmap White(int width, int height)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (var graphics = Graphics.FromImage(bitmap))
                graphics.Clear(Color.White);
            return bitmap;
        }

        private static void DrawBox(Graphics graphics, int left, int top, int size, bool ticked)
        {
            graphics.FillRectangle(Brushes.Black, left, top, size, 2);
            graphics.FillRectangle(Brushes.Black, left, top + size - 2, size, 2);
            graphics.FillRectangle(Brushes.Black, left, top, 2, size);
            graphics.FillRectangle(Brushes.Black, left + size - 2, top, 2, size);
            if (ticked)
                graphics.FillRectangle(Brushes.Black, left + size / 4, top + size / 4, size / 2, size / 2);
        }

        private static RawPagePart PartWithTokens(int tokenHeight)
        {
            var tokens = Enumerable.Range(0, 3)
                .Select(i => new RawToken("word", Box.CreateUnchecked(10, 200 + i * 60, 50, tokenHeight)))
                .ToImmutableArray();
            return new RawPagePart(ImmutableArray<RawWord>.Empty, tokens);
        }

        [Fact]
        public void ShredDetectorTellsTickedFromEmptyBox()
        {
            using (var ticked = White(60, 60))
            using (var empty = White(60, 60))
            using (var blank = White(60, 60))
            {
                using (var graphics = Graphics.FromImage(ticked)) DrawBox(graphics, 15, 15, 30, true);
                using (var graphics = Graphics.FromImage(empty)) DrawBox(graphics, 15, 15, 30, false);

                var tickedBox = ShredCheckboxDetector.DetectCheckbox(ticked, "t");
                var emptyBox = ShredCheckboxDetector.DetectCheckbox(empty, "t");

                Assert.NotNull(tickedBox);
                Assert.True(tickedBox.IsChecked);
                Assert.NotNull(emptyBox);
                Assert.False(emptyBox.IsChecked);
                Assert.InRange(emptyBox.Box.Left, 10, 20);
                Assert.Null(ShredCheckboxDetector.DetectCheckbox(blank, "t"));
            }
        }

        [Fact]
        public void PageDetectorFindsBoxesSizedLikeTheText()
        {
            using (var page = White(400, 200))
            {
                using (var graphics = Graphics.FromImage(page))
                {
                    DrawBox(graphics, 40, 80, 24, true);
                    DrawBox(graphics, 120, 80, 24, false);
                    // Far larger than the text: not a checkbox.
                    DrawBox(graphics, 250, 40, 120, false);
                }

                var boxes = CheckboxDetector.DetectCheckboxes(page, PartWithTokens(20), 0, "t")
                    .OrderBy(b => b.Box.Left).ToList();

                Assert.Equal(2, boxes.Count);
                Assert.True(boxes[0].IsChecked);
                Assert.False(boxes[1].IsChecked);
                Assert.All(boxes, b => Assert.InRange(b.Confidence, 0.5f, 1f));
                Assert.InRange(boxes[1].Box.Left, 110, 125);
            }
        }

        [Fact]
        public void PageDetectorNeedsTextToSizeBoxes()
        {
            using (var page = White(200, 100))
            {
                using (var graphics = Graphics.FromImage(page)) DrawBox(graphics, 40, 40, 24, true);
                var part = new RawPagePart(ImmutableArray<RawWord>.Empty, ImmutableArray<RawToken>.Empty);

                Assert.Empty(CheckboxDetector.DetectCheckboxes(page, part, 0, "t"));
            }
        }

        [Fact]
        public void SkewedPageGivesBoxesBackOnTheOriginalPage()
        {
            using (var page = White(400, 200))
            {
                using (var graphics = Graphics.FromImage(page)) DrawBox(graphics, 120, 80, 24, true);
                using (var skewed = TransformationFilters.RotateImage(page, 3))
                {
                    var boxes = CheckboxDetector.DetectCheckboxes(skewed, PartWithTokens(20), 3, "t");

                    var box = Assert.Single(boxes);
                    Assert.True(box.IsChecked);
                    Assert.InRange(box.Box.Left, 105, 140);
                }
            }
        }
    }
}
