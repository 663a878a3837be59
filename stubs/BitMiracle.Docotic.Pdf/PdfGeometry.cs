using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BitMiracle.Docotic.Pdf
{
    /// <summary>A point on a page, measured from the top left corner.</summary>
    public struct PdfPoint
    {
        public PdfPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static PdfPoint Empty => new PdfPoint(0, 0);

        public double X { get; }
        public double Y { get; }
    }

    public sealed class PdfSize
    {
        public PdfSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }

    /// <summary>An affine transformation: | M11 M12 | M21 M22 | OffsetX OffsetY |.</summary>
    public sealed class PdfMatrix
    {
        public PdfMatrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            M11 = m11;
            M12 = m12;
            M21 = m21;
            M22 = m22;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public static PdfMatrix Identity => new PdfMatrix(1, 0, 0, 1, 0, 0);

        public double M11 { get; }
        public double M12 { get; }
        public double M21 { get; }
        public double M22 { get; }
        public double OffsetX { get; }
        public double OffsetY { get; }
    }

    /// <summary>The library's list of page items.</summary>
    public sealed class PdfCollection<T> : Collection<T>
    {
        public PdfCollection()
        {
        }

        internal PdfCollection(IList<T> items) : base(items)
        {
        }
    }

    /// <summary>A document can't be read.</summary>
    public class PdfException : System.Exception
    {
        public PdfException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>The document is protected and the password given opens it neither as user nor as owner.</summary>
    public sealed class PdfIncorrectPasswordException : PdfException
    {
        public PdfIncorrectPasswordException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
