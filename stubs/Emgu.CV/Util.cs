// Stand-in for the Emgu CV wrapper of OpenCV: the point vectors that contours are held in.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Emgu.CV.Util
{
    public class VectorOfPoint : IInputOutputArray, IDisposable
    {
        internal readonly List<Point> Points = new List<Point>();

        public VectorOfPoint() { }

        public VectorOfPoint(Point[] values) => Points.AddRange(values);

        public int Size => Points.Count;

        public Point this[int index] => Points[index];

        public Point[] ToArray() => Points.ToArray();

        public void Dispose() { }
    }

    public class VectorOfVectorOfPoint : IInputOutputArray, IDisposable
    {
        internal readonly List<VectorOfPoint> Vectors = new List<VectorOfPoint>();

        public VectorOfVectorOfPoint() { }

        public VectorOfVectorOfPoint(params VectorOfPoint[] values) => Vectors.AddRange(values);

        public int Size => Vectors.Count;

        public VectorOfPoint this[int index] => Vectors[index];

        public void Dispose() { }
    }
}
