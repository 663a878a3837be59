/*
 * Maps boxes and checkboxes between a deskewed image and the original orientation by rotating
 * their points around a centre point. Two GDI+ matrices, one for each direction, exist only when
 * the skew is not small; otherwise every method returns its input's box unchanged. Rotated shapes
 * are reduced to the axis-aligned bounding box of their transformed points.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.Utils.Geometry;
using Box = UiPath.DocumentProcessing.Contracts.Box;

namespace UiPath.TorvaVio.OCR.OMR
{
    /// <summary>
    /// Any value other than Clockwise selects the counter-clockwise matrix in the methods below.
    /// </summary>
    public enum RotationType
    {
        Clockwise = 1,
        CounterClockWise = 2,
    }

    internal class RotationMatrix : IDisposable
    {
        private readonly Matrix _rotationMatrixClockwiseDirection;
        private readonly Matrix _rotationMatrixCounterClockWiseDirection;

        private readonly bool _mustCorrectSkewAngle;
        
        internal static RotationMatrix CreateRotationMatrix(float rotationAngle, bool isSmallSkewAngle, PointF rotationCenterPoint)
        {
            return new RotationMatrix(rotationAngle, isSmallSkewAngle, rotationCenterPoint);
        }

        /// <summary>
        /// Matrix.RotateAt takes degrees; the two matrices rotate by +angle and -angle about the
        /// same point, so one undoes the other.
        /// </summary>
        private RotationMatrix(float rotationAngle, bool isSmallSkewAngle, PointF rotationCenterPoint)
        {
            if (!isSmallSkewAngle)
            {
                _mustCorrectSkewAngle = true;
                _rotationMatrixClockwiseDirection = new Matrix();
                _rotationMatrixClockwiseDirection.RotateAt(rotationAngle, rotationCenterPoint);
                _rotationMatrixCounterClockWiseDirection = new Matrix();
                _rotationMatrixCounterClockWiseDirection.RotateAt(-rotationAngle, rotationCenterPoint);
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _rotationMatrixClockwiseDirection?.Dispose();
            _rotationMatrixCounterClockWiseDirection?.Dispose();
        }

        /// <summary>
        /// With no matrices the character's own box is returned; otherwise its four corners are
        /// rotated and bounded.
        /// </summary>
        internal Box RotateOcrCharacterAndReturnBox(OcrCharacter ocrCharacter, RotationType rotationType)
        {
            if (_rotationMatrixCounterClockWiseDirection == null)
            {
                return Box.CreateUnchecked(ocrCharacter.Top, ocrCharacter.Left, ocrCharacter.Width, ocrCharacter.Height);
            }

            var topLeft = new PointF(ocrCharacter.Left, ocrCharacter.Top);
            var topRight = new PointF(ocrCharacter.Left, ocrCharacter.Top + ocrCharacter.Height);
            var bottomLeft = new PointF(ocrCharacter.Left + ocrCharacter.Width, ocrCharacter.Top);
            var bottomRight = new PointF(ocrCharacter.Left + ocrCharacter.Width, ocrCharacter.Top + ocrCharacter.Height);

            var pointsArray = new[] { topLeft, topRight, bottomLeft, bottomRight };

            return RotateAndCreateBoxFromPoints(pointsArray, rotationType);
        }

        /// <summary>
        /// Words without a polygon keep their existing box even when a skew correction applies.
        /// </summary>
        internal Box RotateOcrWordAndReturnBox(OcrWord ocrWord, RotationType rotationType)
        {
            if (!_mustCorrectSkewAngle || ocrWord.Polygon == null)
            {
                return ocrWord.Box;
            }

            var pointsArray = ocrWord.Polygon.Points.ToArray();

            // TransformPoints changes a copy of the word's Polygon.Points array.
            return RotateAndCreateBoxFromPoints(pointsArray, rotationType);
        }

        /// <summary>
        /// TransformPoints rewrites the passed array in place, so callers must pass an array they
        /// own.
        /// </summary>
        private Box RotateAndCreateBoxFromPoints(PointF[] polygonPoints, RotationType rotationType)
        {
            var matrix = rotationType == RotationType.Clockwise ? _rotationMatrixClockwiseDirection : _rotationMatrixCounterClockWiseDirection;
            matrix.TransformPoints(polygonPoints);
            return CreateBoxUnchecked(polygonPoints);
        }

        /// <summary>
        /// For points rotated by 30 degrees the box grows to enclose the tilted corners, so it is
        /// never smaller than the original shape.
        /// </summary>
        private static Box CreateBoxUnchecked(PointF[] polygonPoints)
        {
            var left = polygonPoints.Min(p => p.X);
            var right = polygonPoints.Max(p => p.X);
            var top = polygonPoints.Min(p => p.Y);
            var bottom = polygonPoints.Max(p => p.Y);

            return Box.CreateUnchecked(top, left, right - left, bottom - top);
        }

        /// <summary>
        /// Both the rectangle's corners and the corner-point copy are rotated; IsChecked and
        /// Confidence carry over unchanged into the new Checkbox.
        /// </summary>
        internal Checkbox RotateCheckBox(Checkbox checkbox, RotationType rotationType)
        {
            if (!_mustCorrectSkewAngle)
            {
                return checkbox;
            }

            var matrix = rotationType == RotationType.Clockwise ? _rotationMatrixClockwiseDirection : _rotationMatrixCounterClockWiseDirection;
            var checkboxPoints = checkbox.CornerPoints.ToArray();
            var checkboxPointsF = checkbox.Rectangle.ExtractPointsArray();
            matrix.TransformPoints(checkboxPointsF);
            var rotatedRectangle = checkboxPointsF.ToRectangle();
            matrix.TransformPoints(checkboxPoints);

            return new Checkbox(checkboxPoints, checkbox.IsChecked, rotatedRectangle, checkbox.Confidence);
        }
    }
}
