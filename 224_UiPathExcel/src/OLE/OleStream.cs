using System;
using System.IO;
using OpenMcdf;

namespace UiPath.Excel.OLE
{
    /// <summary>
    /// A stream of an OLE compound file, held in memory while open: an opened stream is read in whole,
    /// and a new or changed one is written to the file when disposed. The compound file library
    /// loses a stream created while another one is open, so no file stream stays open here.
    /// </summary>
    internal sealed class OleStream : Stream
    {
        private readonly MemoryStream _content;
        private readonly Func<CfbStream> _openForWrite;
        private bool _changed;

        private OleStream(MemoryStream content, Func<CfbStream> openForWrite, bool changed)
        {
            _content = content;
            _openForWrite = openForWrite;
            _changed = changed;
        }

        internal static OleStream Create(Func<CfbStream> create) => new OleStream(new MemoryStream(), create, true);

        internal static OleStream Open(CfbStream stream, Func<CfbStream> reopen)
        {
            var content = new MemoryStream();
            using (stream)
            {
                stream.CopyTo(content);
            }
            content.Position = 0;
            return new OleStream(content, reopen, false);
        }

        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => true;
        public override long Length => _content.Length;

        public override long Position
        {
            get => _content.Position;
            set => _content.Position = value;
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count) => _content.Read(buffer, offset, count);

        public override long Seek(long offset, SeekOrigin origin) => _content.Seek(offset, origin);

        public override void SetLength(long value)
        {
            _content.SetLength(value);
            _changed = true;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _content.Write(buffer, offset, count);
            _changed = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _changed)
            {
                _changed = false;
                using (var stream = _openForWrite())
                {
                    stream.SetLength(0);
                    _content.WriteTo(stream);
                }
            }
            base.Dispose(disposing);
        }
    }
}
