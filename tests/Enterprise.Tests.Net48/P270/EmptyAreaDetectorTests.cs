using System.Drawing;
using UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection;
using Xunit;

namespace Enterprise.Tests.P270
{
    public class EmptyAreaDetectorTests
    {
        private static Bitmap White(int width, int height)
        {
            var bitmap = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(bitmap))
                graphics.Clear(Color.White);
            return bitmap;
        }

        [Fact]
        public void An_area_with_only_lines_and_dots_is_empty_and_one_with_a_mark_is_not()
        {
            using (var lines = White(200, 100))
            {
                using (var graphics = Graphics.FromImage(lines))
                {
                    graphics.FillRectangle(Brushes.Black, 0, 50, 200, 2);
                    graphics.FillRectangle(Brushes.Black, 100, 0, 2, 100);
                    graphics.FillRectangle(Brushes.Black, 20, 20, 3, 3);
                }
                Assert.True(new EmptyAreaDetector().IsEmpty(lines));
            }

            using (var marked = White(200, 100))
            {
                using (var graphics = Graphics.FromImage(marked))
                {
                    graphics.FillRectangle(Brushes.Black, 40, 30, 6, 30);
                    graphics.FillRectangle(Brushes.Black, 60, 30, 20, 6);
                    graphics.FillRectangle(Brushes.Black, 60, 54, 20, 6);
                    graphics.FillRectangle(Brushes.Black, 60, 30, 6, 30);
                }
                Assert.False(new EmptyAreaDetector().IsEmpty(marked));
            }
        }
    }
}
