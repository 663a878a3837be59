using System;
using System.Drawing.Drawing2D;
using BitMiracle.Docotic.Pdf;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.Pdf
{
    /// <summary>
    /// Calculates Rotation defined by matrix of a text data.
    /// Text matrix represents a 3x3 matrix | M11 M12 0 |     where M11 = cos(angle), M12 = -sin(angle)
    ///                                      | M21 M22 0 |               M21 = sin(angle), M22 =  cos(angle)
    ///                                      | x_offset y_offset 1 |
    /// 
    /// And in PdfPagewrapper.Objects that can represent rotated pdf text from different rotated pages.
    /// In this case it is needed to represent rotation from page and rotation from text data into one final rotated pdf text.
    /// </summary>
    internal static class PdfRotationCalculator
    {
        private const float AngleTolerance = 1.0f;

        public static Rotation GetRotation(PdfTextData text, PdfPage page)
        {
            PdfRotation pageRotation = page.Rotation;
            PdfMatrix textMatrix = text.TransformationMatrix;

            // Gives matrix rotation bw first (bottom left) & second(bottom right) pdfPoints transformed with matrix matrix.
            // Normalization is automatically done (angle in range [0,2PI])

            if (pageRotation == PdfRotation.None && HasNoRotation(textMatrix))
            {
                return Rotation.None;
            }

            if (pageRotation != PdfRotation.None && HasNoRotation(textMatrix))
            {
                return pageRotation.ToDomRotation();
            }

            if (pageRotation == PdfRotation.None && !HasNoRotation(textMatrix))
            {
                return MapAngleToRotation(CalculateRotationAngleFromMatrix(textMatrix));
            }

            // combining matrixAngle from transformation matrix with pageAngle from page rotation
            Rotation domPageRotation = pageRotation.ToDomRotation();
            var matrixAngle = CalculateRotationAngleFromMatrix(textMatrix);
            var pageAngle = MapRotationToAngle(domPageRotation);

            return MapAngleToRotation(CombineAngles(matrixAngle, pageAngle));
        }

        private static bool HasNoRotation(PdfMatrix matrix)
        {
            // Only an exact identity with a tolerance of 1e-6 counts as unrotated. Scaled text,
            // where M11 is not 1, goes through the angle calculation even when it is upright.
            return Math.Abs(matrix.M12) < 1e-6 &&
                   Math.Abs(matrix.M21) < 1e-6 &&
                   Math.Abs(matrix.M11 - 1) < 1e-6 &&
                   Math.Abs(matrix.M22 - 1) < 1e-6;
        }

        private static double CombineAngles(double matrixAngle, double pdfAngle)
        {
            var angle = matrixAngle + pdfAngle;
            // The sum of two angles in [0,360) is below 720, so subtracting 360 once is enough.
            // For example, 270 + 180 gives 450, which becomes 90.
            return angle >= 360.0f ? angle - 360.0f : angle;
        }

        private static double MapRotationToAngle(Rotation rotation)
        {
            switch (rotation)
            {
                case Rotation.None: return 0.0;
                // CW maps to 90 to match the clockwise convention of the matrix angle computed
                // below.
                case Rotation.CW:   return 90.0;
                case Rotation.Flip: return 180.0;
                case Rotation.CCW:  return 270.0;
                default: return 0.0; // Default value set to none
            }
        }

        private static Rotation MapAngleToRotation(double angle)
        {
            // Angles within 1 degree of a quarter turn snap to it; anything else becomes Invalid.
            // An angle near 360 also snaps to None.
            if (Math.Abs(angle) < AngleTolerance || Math.Abs(angle - 360.0) < AngleTolerance) return Rotation.None;
            if (Math.Abs(angle - 90.0) < AngleTolerance) return Rotation.CW;
            if (Math.Abs(angle - 180.0) < AngleTolerance) return Rotation.Flip;
            if (Math.Abs(angle - 270.0) < AngleTolerance) return Rotation.CCW;
            else
            {
                // Do not allow other rotations
                // if something wrong matrix is not valid
                // and bbox for text data is wrong, it will be rendered this pdfText with it's original rotation
                return Rotation.Invalid;
            }
        }

        private static double CalculateRotationAngleFromMatrix(PdfMatrix matrix)
        {
            double angle;
            using (var transformMatrix = new Matrix(
                (float)matrix.M11, (float)matrix.M12,
                (float)matrix.M21, (float)matrix.M22,
                (float)matrix.OffsetX, (float)matrix.OffsetY))
            {
                // The unit x-vector is transformed relative to the origin, so the offsets cancel
                // out and only the rotation part is left.
                var point = new System.Drawing.PointF(1.0f, 0.0f);
                var p0 = new System.Drawing.PointF(0.0f, 0.0f);

                var dPoints = new[] { p0, point };
                transformMatrix.TransformPoints(dPoints);

                p0 = dPoints[0];
                point = dPoints[1];

                point.X -= p0.X;
                point.Y -= p0.Y;

                angle = Math.Atan2(point.Y, point.X);
                angle *= 180 / Math.PI;
                angle = (angle + 360) % 360;
                // The counter-clockwise Atan2 angle is flipped into a clockwise measure. For
                // example, a vector pointing up at 90 degrees gives 270.
                angle = 360 - angle;

                // Values just under 360 wrap to 0, so the tolerance check treats them as no
                // rotation.
                if (Math.Abs(angle - 360) < AngleTolerance)
                {
                    angle = 0;
                }
            }

            return angle;
        }
    }
}
