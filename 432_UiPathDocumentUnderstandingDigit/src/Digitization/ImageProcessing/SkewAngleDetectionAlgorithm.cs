/*
 * Estimates page skew in degrees with a Hough transform limited to near-horizontal lines.
 * SkewAngleDetector.Detect first turns a color bitmap into a binarized 8bpp one through
 * GrayscaleFilter and ThresholdFilter. DetectSkewAngleOnBinarizedImage then lets every dark pixel
 * that sits above a light pixel, or on the last row, vote for each tabulated angle. It picks the
 * accumulator cell with the most votes and maps that cell's angle index to degrees. The static
 * constructor fills the cosine, sine and degree tables once, before first use.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing
{
    /// <summary>
    /// Based on Hough transformation. Due to optimizations probably won't detect lines with greater than 20 degrees of skewness.
    /// </summary>
    internal static class SkewAngleDetectionAlgorithm
    {
        private const int BlackWhiteTreshold = 128;
        private const int StepsPerAngle = 10;
        private const float MaxDetectedAngle = 20f;
        /// <summary>
        /// 2 * 10 * 20 = 400 angle steps of 0.1 degree each, covering a 40-degree span.
        /// </summary>
        private const int AngleCount = (int)(2 * StepsPerAngle * MaxDetectedAngle);

        private static double[] _cosValues;
        private static double[] _sinValues;
        private static double[] _angleRange;

        static SkewAngleDetectionAlgorithm()
        {
            Initialize();
        }

        private static void Initialize()
        {
            var angleSteps = 1d / StepsPerAngle;
            var angleStepInRadians = Math.PI / 180 * angleSteps;

            _cosValues = new double[AngleCount];
            _sinValues = new double[AngleCount];
            _angleRange = new double[AngleCount];

            // The normal angle starts at 70 degrees and grows by 0.1 degree per index, so index
            // 399 is 109.9 degrees.
            var angle = (90d - MaxDetectedAngle) * Math.PI / 180;
            double xAngle = MaxDetectedAngle;
            for (var i = 0; i < AngleCount; i++)
            {
                var currentAngle = angle + i * angleStepInRadians;
                _cosValues[i] = Math.Cos(currentAngle);
                _sinValues[i] = Math.Sin(currentAngle);
                // xAngle is decremented before it is stored, so _angleRange holds 19.9 at index 0,
                // about 0 at index 199 and -20 at index 399. The repeated floating-point
                // subtraction leaves small drift in these values.
                xAngle -= angleSteps;
                _angleRange[i] = xAngle;
            }
        }

        public static double DetectSkewAngleOnBinarizedImage(Bitmap image)
        {
            if (image.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                throw new ArgumentException("Invalid input image format. Must be 8bpp indexed.");
            }

            var width = image.Width;
            var height = image.Height;
            // This value is the full diagonal length. Doubling it gives one accumulator row for
            // each integer distance from minus to plus the diagonal. A 3000 by 4000 image gives
            // 5000, so the accumulator is 10000 by 400 ints.
            var halfDiagonallyLineLength = (int)Math.Sqrt(width * width + height * height);
            var diagonallyLineLength = halfDiagonallyLineLength * 2;

            var accumulator = new int[diagonallyLineLength, AngleCount];

            var bitmapData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, image.PixelFormat);
            try
            {
                var currentPointer = bitmapData.Scan0;
                var nextRowPointer = currentPointer + bitmapData.Stride;

                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        if (Marshal.ReadByte(currentPointer + x) < BlackWhiteTreshold)
                        {
                            // Only the bottom pixel of each dark vertical run votes. This favours
                            // text baselines and cuts the work per pixel.
                            if (y == height - 1 || y < height - 1 &&
                                Marshal.ReadByte(nextRowPointer + x) >= BlackWhiteTreshold)
                            {
                                for (var i = 0; i < AngleCount; i++)
                                {
                                    // Adding the offset moves negative distances, which occur when
                                    // the cosine is negative, into the array range.
                                    var normal = (int)(x * _cosValues[i] + y * _sinValues[i]) + halfDiagonallyLineLength;
                                    if (normal >= 0 && normal < diagonallyLineLength)
                                    {
                                        accumulator[normal, i]++;
                                    }
                                }
                            }
                        }
                    }

                    currentPointer += bitmapData.Stride;
                    nextRowPointer += bitmapData.Stride;
                }
            }
            finally
            {
                image.UnlockBits(bitmapData);
            }

            var maxLineSize = 0;
            var maxLineAngle = 0d;
            for (var n = 0; n < diagonallyLineLength; n++)
            {
                for (var i = 0; i < AngleCount; i++)
                {
                    // The strict comparison keeps the first cell found on ties, meaning the lowest
                    // distance and then the lowest angle index.
                    if (maxLineSize < accumulator[n, i])
                    {
                        maxLineSize = accumulator[n, i];
                        maxLineAngle = _angleRange[i];
                    }
                }
            }

            // A weak peak is treated as no skew. For a 5000 diagonal, a peak of 500 votes or fewer
            // returns 0.
            if (halfDiagonallyLineLength / StepsPerAngle >= maxLineSize)
            {
                return 0;
            }

            return maxLineAngle;
        }
    }

    internal static class SkewAngleDetector
    {
        public static float Detect(Bitmap bitmap)
        {
            using (var preprocessed = Preprocess(bitmap))
            {
                var skewAngleDegrees = SkewAngleDetectionAlgorithm.DetectSkewAngleOnBinarizedImage(preprocessed);

                if (Math.Abs(skewAngleDegrees - -90) < double.Epsilon)
                {
                    return 0;
                }

                // Rounding to four decimals removes the drift left in the angle table.
                return Convert.ToSingle(Math.Round(skewAngleDegrees, 4, MidpointRounding.AwayFromZero));
            }
        }

        private static Bitmap Preprocess(Bitmap bitmap)
        {
            var result = GrayscaleFilter.Apply(bitmap);
            try
            {
                // The auto threshold is clamped to the range 30 to 240 and binarizes the bitmap in
                // place. On failure the new bitmap is disposed here; otherwise Detect's using
                // block disposes it.
                ThresholdFilter.AutoThreshold(result, 30, 240);
                return result;
            }
            catch
            {
                result?.Dispose();
                throw;
            }
        }
    }
}
