/*
 * Stores written bytes in a list of 1,048,576-byte MemoryStream chunks and reads them back once,
 * in order. Write grows the chunk list through SetLength and fills chunks from the current
 * Position. Read copies from the chunk holding Position and disposes each chunk as soon as it has
 * been read to its end, so the data can only be read once. There is no Seek, so Position must be
 * set directly, for example back to 0 after writing, since Read returns nothing once Position
 * reaches Length.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UiPath.Vision.OCR;

namespace UiPath.Vision.Core.OCR
{
    /// <summary>
    /// Stream wrapper for split-allocated streams
    /// </summary>
    /// <remarks>Custom class to circumvent the 2GB limitation enforced by MemoryStream</remarks>
    internal class OneTimeSequentialReadStream : Stream
    {
        private readonly List<MemoryStream> _chunks = new List<MemoryStream>();

        private long _length;

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;

        public override long Length => _length;

        public override long Position { get; set; }

        /// <summary>
        /// Read from the stream
        /// </summary>
        /// <param name="buffer">Target buffer</param>
        /// <param name="offset">Buffer offset to read to</param>
        /// <param name="count">Number of bytes to read</param>
        /// <returns>Number of bytes read</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            var totalBytesRead = 0;

            while (count > 0)
            {
                var chunkIndex = GetChunkIndex();
                // Stops with a partial count at the end of the data; a return of 0 marks the end
                // of the stream.
                if (chunkIndex >= _chunks.Count || Position >= _length)
                {
                    break;
                }

                var chunk = _chunks[chunkIndex];
                // A null slot is a chunk that was already read to its end and released.
                if (chunk == null)
                {
                    var e = new OCRException(OCRResultCode.EngineError, "Trying to read a second time from a one time read stream");
                    Trace.TraceError(e.ToString());
                    throw e;
                }

                chunk.Position = GetPositionInCurrentChunk(chunkIndex);

                // The read is capped at the chunk's end; the next pass of the loop moves on to the
                // following chunk.
                var readSize = Math.Min(count, (int)(chunk.Length - chunk.Position));

                var numChunkBytesRead = chunk.Read(buffer, offset, readSize);
                if (numChunkBytesRead <= 0)
                {
                    throw new InvalidOperationException(string.Format("Trying to read {0} bytes", numChunkBytesRead));
                }

                if (chunk.Length == chunk.Position)
                {
                    chunk.Dispose();
                    _chunks[chunkIndex] = null;
                }

                Position += numChunkBytesRead;
                offset += numChunkBytesRead;
                count -= numChunkBytesRead;
                totalBytesRead += numChunkBytesRead;
            }

            return totalBytesRead;
        }

        /// <summary>
        /// Write to the stream
        /// </summary>
        /// <param name="buffer">Source buffer</param>
        /// <param name="offset">Bytes offset to start writing from</param>
        /// <param name="count">Number of bytes to write</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Growing the length first adds any chunks the write will reach, so the chunk lookup
            // below finds them.
            if (Position + count > Length)
            {
                SetLength(Position + count);
            }

            while (count > 0)
            {
                var chunkIndex = GetChunkIndex();

                var chunk = _chunks[chunkIndex];
                chunk.Position = GetPositionInCurrentChunk(chunkIndex);

                // Each pass writes no further than the chunk's 1,048,576-byte boundary. From
                // Position 1,000,000, a 100,000-byte write puts 48,576 bytes in chunk 0 and 51,424
                // at the start of chunk 1.
                var writeSize = Math.Min(count, (int)(1048576 - chunk.Position));
                if (writeSize <= 0)
                {
                    throw new InvalidOperationException(string.Format("Trying to write {0} bytes", writeSize));
                }

                chunk.Write(buffer, offset, writeSize);
                Position += writeSize;
                offset += writeSize;
                count -= writeSize;
            }
        }

        private int GetChunkIndex()
        {
            // Position 2,500,000 falls in chunk 2.
            return (int)(Position / 1048576);
        }

        private long GetPositionInCurrentChunk(int chunkIndex)
        {
            // For Position 2,500,000 in chunk 2, this is 2,500,000 − 2,097,152 = 402,848.
            return Position - (chunkIndex * 1048576L);
        }

        public override void SetLength(long value)
        {
            // A length of 2,500,000 needs 2 + 1 = 3 chunks. New chunks before the last are sized
            // to 1,048,576 bytes, and the last is left at length 0 with that capacity, to be grown
            // by writes. Chunks are only added here, never removed.
            var numChunksNeeded = (value / 1048576) + 1;
            for (var i = _chunks.Count; i < numChunksNeeded; i++)
            {
                var memoryStream = new MemoryStream(1048576);
                if (i != numChunksNeeded - 1)
                {
                    memoryStream.SetLength(1048576);
                }

                _chunks.Add(memoryStream);
            }

            _length = value;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void Flush()
        {
        }

        protected override void Dispose(bool disposing)
        {
            foreach (var stream in _chunks)
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }

            _chunks.Clear();
        }
    }
}
