/*
 * Keeps written bytes in fixed-size MemoryStream chunks of Utils.ChunkSize and lets them be read
 * back once, front to back. A chunk is disposed and its slot nulled as soon as a read reaches its
 * end, so memory is released as reading goes on. Write and Read share Position, and Seek is
 * unsupported, so after writing the caller has to set Position back, typically to 0, or Read
 * returns nothing. Reading a range whose chunk is already freed throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UiPath.CVLocalServer.Core
{

    internal class OneTimeSequentialReadStream : Stream
    {
        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => _length;

        public override long Position { get; set; }

        /// <summary>
        /// Slot i holds bytes i*ChunkSize up to (i+1)*ChunkSize; a null slot marks a chunk that was
        /// fully read.
        /// </summary>
        private readonly List<MemoryStream> _chunks = new ();
        private long _length;

        public override int Read(byte[] buffer, int offset, int count)
        {
            int result = 0;
            while (count > 0)
            {
                // The index is recomputed from Position on every pass, so a single call can cross
                // several chunk boundaries.
                int chunkIndex = GetChunkIndex();
                // At the end of the data the loop stops early, so Read returns fewer bytes than
                // asked for, or 0.
                if (chunkIndex >= _chunks.Count || Position >= _length)
                {
                    break;
                }
                var chunk = _chunks[chunkIndex];
                if (chunk == null)
                {
                    var ex = new Exception("Trying to read a second time from a one time read stream");
                    Trace.TraceError(ex.ToString());
                    throw ex;
                }
                chunk.Position = GetPositionInCurrentChunk(chunkIndex);
                // For earlier chunks the length is ChunkSize because SetLength pre-sized them; the
                // final chunk is only as long as what was written into it.
                var bytesToRead = Math.Min(count, (int)(chunk.Length - chunk.Position));
                var bytesRead = chunk.Read(buffer, offset, bytesToRead);
                if (bytesRead <= 0)
                {
                    throw new InvalidOperationException($"Trying to read {bytesRead} bytes");
                }

                // Example: reading 1.5 MiB from position 0 takes 1 MiB and frees chunk 0 on the
                // first pass, then takes 0.5 MiB from chunk 1.
                if (chunk.Length == chunk.Position)
                {
                    chunk.Dispose();
                    _chunks[chunkIndex] = null;
                }

                Position += bytesRead;
                offset += bytesRead;
                count -= bytesRead;
                result += bytesRead;
            }

            return result;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // The stream grows first, so every chunk this write touches exists before the loop
            // indexes into it.
            if (Position + count > Length)
            {
                SetLength(Position + count);
            }

            while (count > 0)
            {
                int chunkIndex = GetChunkIndex();
                var chunk = _chunks[chunkIndex];
                chunk.Position = GetPositionInCurrentChunk(chunkIndex);
                // The write is capped at the chunk's end, and the remainder continues in the next
                // chunk on the next pass.
                var bytesToWrite = Math.Min(count, Utils.ChunkSize - (int)chunk.Position);
                if (bytesToWrite <= 0)
                {
                    throw new InvalidOperationException($"Trying to write {bytesToWrite} bytes");
                }

                chunk.Write(buffer, offset, bytesToWrite);

                Position += bytesToWrite;
                offset += bytesToWrite;
                count -= bytesToWrite;
            }
        }

        /// <summary>
        /// Example: Position 2,621,440 (2.5 MiB) gives chunk 2 at offset 524,288.
        /// </summary>
        private int GetChunkIndex() => (int)(Position / Utils.ChunkSize);
        private long GetPositionInCurrentChunk(int chunkIndex) => Position - chunkIndex * Utils.ChunkSize;

        public override void SetLength(long value)
        {
            // The +1 adds a trailing chunk when value is an exact multiple: 2 MiB needs 3 chunks,
            // the last one empty. Chunks are only ever added, so shrinking just lowers _length.
            var requiredChunkCount = (value / Utils.ChunkSize) + 1;
            for (var i = _chunks.Count; i < requiredChunkCount; i++)
            {
                var chunk = new MemoryStream(Utils.ChunkSize);
                // New chunks before the last are sized to a full ChunkSize so that reads see their
                // whole extent; the last one grows as it is written.
                if (requiredChunkCount - 1 != i)
                {
                    chunk.SetLength(Utils.ChunkSize);
                }
                _chunks.Add(chunk);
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
            foreach (var chunk in _chunks)
            {
                // Slots already consumed by Read are null, hence the null-conditional call.
                chunk?.Dispose();

            }
            _chunks.Clear();
        }
    }
}
