// Stand-in for the Emgu CV wrapper of OpenCV: a dense matrix with packed rows in unmanaged memory (or over
// memory it doesn't own), and the single-channel image over a caller's buffer.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;

namespace Emgu.CV
{
    public interface IInputArray { }

    public interface IOutputArray { }

    public interface IInputOutputArray : IInputArray, IOutputArray { }

    public class Mat : IInputOutputArray, IDisposable
    {
        private IntPtr _data;
        private bool _owned;

        public Mat() { }

        public Mat(Size size, DepthType depth, int channels) : this(size.Height, size.Width, depth, channels) { }

        public Mat(int rows, int cols, DepthType depth, int channels)
        {
            Create(rows, cols, depth, channels);
        }

        internal Mat(int rows, int cols, DepthType depth, int channels, IntPtr data, int step)
        {
            Rows = rows; Cols = cols; Depth = Normalize(depth); NumberOfChannels = channels;
            _data = data; Step = step; _owned = false;
        }

        public int Rows { get; private set; }
        public int Cols { get; private set; }
        public int Width => Cols;
        public int Height => Rows;
        public Size Size => new Size(Cols, Rows);
        public DepthType Depth { get; private set; }
        public int NumberOfChannels { get; private set; }
        public int Step { get; private set; }
        public int ElementSize => DepthSize(Depth) * NumberOfChannels;
        public IntPtr DataPointer => _data;

        public IntPtr GetDataPointer(params int[] indices)
        {
            var offset = 0;
            if (indices != null && indices.Length > 0) offset += indices[0] * Step;
            if (indices != null && indices.Length > 1) offset += indices[1] * ElementSize;
            return _data + offset;
        }

        /// <summary>Writes the matrix as an image file (format from the extension, PNG otherwise).</summary>
        public void Save(string fileName)
        {
            using (var bitmap = this.ToBitmap())
            {
                bitmap.Save(fileName, fileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
                    ? System.Drawing.Imaging.ImageFormat.Jpeg
                    : System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        public static Mat Zeros(int rows, int cols, DepthType type, int channels) => new Mat(rows, cols, type, channels);

        public Mat Row(int y) => new Mat(1, Cols, Depth, NumberOfChannels, _data + y * Step, Step);

        public Mat Clone()
        {
            var clone = new Mat(Rows, Cols, Depth, NumberOfChannels);
            CopyRowsTo(clone);
            return clone;
        }

        /// <summary>Copies the elements, in row order, into an array of a blittable type.</summary>
        public void CopyTo<T>(T[] data) where T : struct
        {
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                var target = handle.AddrOfPinnedObject();
                var rowBytes = Cols * ElementSize;
                var capacity = Marshal.SizeOf(typeof(T)) * data.Length;
                var buffer = new byte[rowBytes];
                for (var y = 0; y < Rows && (y + 1) * rowBytes <= capacity; y++)
                {
                    Marshal.Copy(_data + y * Step, buffer, 0, rowBytes);
                    Marshal.Copy(buffer, 0, target + y * rowBytes, rowBytes);
                }
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>Gives the matrix this size and type, keeping its memory when they already match.</summary>
        internal void Create(int rows, int cols, DepthType depth, int channels)
        {
            depth = Normalize(depth);
            if (_data != IntPtr.Zero && rows == Rows && cols == Cols && depth == Depth && channels == NumberOfChannels)
            {
                return;
            }
            Release();
            Rows = rows; Cols = cols; Depth = depth; NumberOfChannels = channels;
            Step = cols * DepthSize(depth) * channels;
            var bytes = Math.Max(1, Step * rows);
            _data = Marshal.AllocHGlobal(bytes);
            _owned = true;
            unsafe
            {
                var p = (byte*)_data;
                for (var i = 0; i < bytes; i++) p[i] = 0;
            }
        }

        internal unsafe byte* BytePtr(int y) => (byte*)_data + y * Step;

        internal double Get(int y, int x, int c)
        {
            var p = _data + y * Step + (x * NumberOfChannels + c) * DepthSize(Depth);
            switch (Depth)
            {
                case DepthType.Cv8U: return Marshal.ReadByte(p);
                case DepthType.Cv8S: return (sbyte)Marshal.ReadByte(p);
                case DepthType.Cv16U: return (ushort)Marshal.ReadInt16(p);
                case DepthType.Cv16S: return Marshal.ReadInt16(p);
                case DepthType.Cv32S: return Marshal.ReadInt32(p);
                case DepthType.Cv32F: unsafe { return *(float*)p; }
                default: return BitConverter.Int64BitsToDouble(Marshal.ReadInt64(p));
            }
        }

        internal void Set(int y, int x, int c, double value)
        {
            var p = _data + y * Step + (x * NumberOfChannels + c) * DepthSize(Depth);
            switch (Depth)
            {
                case DepthType.Cv8U: Marshal.WriteByte(p, (byte)Saturate(value, 0, 255)); break;
                case DepthType.Cv8S: Marshal.WriteByte(p, (byte)(sbyte)Saturate(value, -128, 127)); break;
                case DepthType.Cv16U: Marshal.WriteInt16(p, (short)(ushort)Saturate(value, 0, 65535)); break;
                case DepthType.Cv16S: Marshal.WriteInt16(p, (short)Saturate(value, short.MinValue, short.MaxValue)); break;
                case DepthType.Cv32S: Marshal.WriteInt32(p, (int)Saturate(value, int.MinValue, int.MaxValue)); break;
                case DepthType.Cv32F: unsafe { *(float*)p = (float)value; } break;
                default: Marshal.WriteInt64(p, BitConverter.DoubleToInt64Bits(value)); break;
            }
        }

        internal void CopyRowsTo(Mat target)
        {
            var rowBytes = Cols * ElementSize;
            var buffer = new byte[rowBytes];
            for (var y = 0; y < Rows; y++)
            {
                Marshal.Copy(_data + y * Step, buffer, 0, rowBytes);
                Marshal.Copy(buffer, 0, target._data + y * target.Step, rowBytes);
            }
        }

        private static double Saturate(double value, double min, double max) =>
            Math.Round(Math.Max(min, Math.Min(max, value)), MidpointRounding.ToEven);

        private static DepthType Normalize(DepthType depth) => depth == DepthType.Default ? DepthType.Cv8U : depth;

        internal static int DepthSize(DepthType depth)
        {
            switch (Normalize(depth))
            {
                case DepthType.Cv8U:
                case DepthType.Cv8S: return 1;
                case DepthType.Cv16U:
                case DepthType.Cv16S: return 2;
                case DepthType.Cv32S:
                case DepthType.Cv32F: return 4;
                default: return 8;
            }
        }

        private void Release()
        {
            if (_owned && _data != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_data);
            }
            _data = IntPtr.Zero;
            _owned = false;
        }

        public void Dispose()
        {
            Release();
            GC.SuppressFinalize(this);
        }

        ~Mat()
        {
            Release();
        }
    }

    /// <summary>An image over memory the caller owns (rows <c>stride</c> bytes apart); writes land in that memory.</summary>
    public class Image<TColor, TDepth> : Mat where TColor : struct
    {
        public Image(int width, int height, int stride, IntPtr scan0)
            : base(height, width, DepthType.Cv8U, 1, scan0, stride)
        {
        }
    }
}
