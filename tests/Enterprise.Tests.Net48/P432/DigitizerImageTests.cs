using System;
using System.Drawing;
using System.Drawing.Imaging;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Histograms;
using Xunit;

namespace Enterprise.Tests.P432
{
    public class DigitizerImageTests
    {
        private static Bitmap Lines(int width, int height, params int[] rows)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                foreach (var row in rows)
                    graphics.FillRectangle(Brushes.Black, 40, row, width - 80, 6);
            }
            return bitmap;
        }

        [Fact]
        public void SkewAngleOfStraightAndTurnedPages()
        {
            using (var page = Lines(400, 300, 60, 120, 180, 240))
            using (var turned = TransformationFilters.RotateImage(page, 3))
            {
                Assert.InRange(SkewAngleDetector.Detect(page), -0.5f, 0.5f);
                Assert.InRange(Math.Abs(SkewAngleDetector.Detect(turned)), 2.5f, 3.5f);
            }
        }

        [Fact]
        public void HistogramGivesOneIntervalPerTextLine()
        {
            using (var page = Lines(200, 100, 20, 60))
            using (var gray = GrayscaleFilter.Apply(page))
            {
                var histograms = ImageHistograms.CreateGrayscaleHistogram(gray);
                var rows = histograms.HorizontalHistogram.Values.Length == 100
                    ? histograms.HorizontalHistogram
                    : histograms.VerticalHistogram;

                var intervals = HistogramIntervalCalculator.GetIntervals(rows, 10);

                Assert.Equal(2, intervals.Length);
                Assert.InRange(intervals[0].LowerLimit, 19, 21);
                Assert.InRange(intervals[1].LowerLimit, 59, 61);
                Assert.Throws<ArgumentOutOfRangeException>(() => HistogramIntervalCalculator.GetIntervals(rows, 0));
            }
        }

        [Fact]
        public void ThresholdOfAnA4ScanAt300DpiLiesBetweenInkAndPaper()
        {
            // 2480 x 3508 pixels: more than 8.4 million of them white.
            using (var page = Lines(2480, 3508, 200, 400))
            using (var gray = GrayscaleFilter.Apply(page))
            {
                ThresholdFilter.AutoThreshold(gray, out var threshold);
                Assert.InRange(threshold, 120, 135);
            }
        }
    }
}
