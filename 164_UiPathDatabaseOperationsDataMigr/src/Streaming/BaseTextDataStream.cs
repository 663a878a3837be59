/*
 * Turns text supplied by a subclass into encoded bytes for a checksummed read-only stream.
 * Subclasses provide chars through ReadFromSourceAsync. ReadAsyncInternal holds those chars in a
 * pooled char array and encodes as many as fit into the caller's byte buffer. The rest stay as
 * leftovers, tracked by _consumed and _leftoverCount, and are written on the next call. The
 * encoding is DefaultValues.Encoding.
 */
using System;
using System.Buffers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DatabaseOperations.DataMigration.Streaming
{
  public abstract class BaseTextDataStream : BaseChecksummedStream
  {
    private readonly Encoding _encoding;

    private int _leftoverCount;
    private char[] _internalBuffer;
    private int _consumed;

    protected abstract Task<int> ReadFromSourceAsync(char[] buffer, int offset, int count, CancellationToken cancellationToken);

    protected BaseTextDataStream()
    {
      _encoding = DefaultValues.Encoding;
      _leftoverCount = 0;
    }

    protected override async Task<int> ReadAsyncInternal(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
      if (EndReached)
      {
        return 0;
      }

      // Upper bound on the chars that could encode into count bytes, used as the size of the
      // source request.
      var charBufferSize = _encoding.GetMaxCharCount(count);
      var totalBytesWritten = 0;

      if (_internalBuffer != null)
      {
        if (_leftoverCount > 0)
        {
          var (consumed, written) = ExtractBytes(_internalBuffer, _consumed, _leftoverCount, buffer, offset, count);
          count -= written;
          offset += written;

          _leftoverCount -= consumed;
          _consumed += consumed;
          charBufferSize -= consumed;

          totalBytesWritten += written;
        }

        // While leftovers remain or the caller's buffer is full, the call returns what it wrote
        // without reading more chars, so pending text is never overwritten by a new read.
        if (_leftoverCount > 0 || count == 0)
        {
          return totalBytesWritten;
        }

        if (_internalBuffer.Length < charBufferSize)
        {
          ArrayPool<char>.Shared.Return(_internalBuffer, true);
          _internalBuffer = ArrayPool<char>.Shared.Rent(charBufferSize);
        }
      }
      else
      {
        _internalBuffer = ArrayPool<char>.Shared.Rent(charBufferSize);
      }

      var totalRead = await ReadFromSourceAsync(_internalBuffer, 0, charBufferSize, cancellationToken);

      // EndReached is set only when this call wrote nothing, so leftover output is delivered
      // before the end is reported.
      if (totalRead == 0)
      {
        EndReached = totalBytesWritten == 0;
        return totalBytesWritten;
      }

      var (extractBytes, writtenBytes) = ExtractBytes(_internalBuffer, 0, totalRead, buffer, offset, count);

      _consumed = extractBytes;
      _leftoverCount = totalRead - extractBytes;

      totalBytesWritten += writtenBytes;
      return totalBytesWritten;
    }

    /// <summary>
    /// Returns (chars consumed, bytes written). It returns (0, 0) if even the first char's encoded
    /// form exceeds bytesCount; for example, with UTF-8 a two-byte char does not fit a one-byte
    /// space. A fresh encoder flushed on every call means no encoder state carries between calls.
    /// </summary>
    private (int, int) ExtractBytes(char[] chars, int charsIndex, int charsCount, byte[] bytes, int bytesIndex, int bytesCount)
    {
      var encoder = _encoding.GetEncoder();

      if (encoder.GetByteCount(chars, charsIndex, 1, true) > bytesCount)
      {
        return (0, 0);
      }

      encoder.Convert(
        chars,
        charsIndex,
        charsCount,
        bytes,
        bytesIndex,
        bytesCount,
        true,
        out var consumed,
        out var written,
        out _);
      return (consumed, written);
    }

    /// <summary>
    /// Returns the pooled char buffer to the pool cleared.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && _internalBuffer != null)
      {
        ArrayPool<char>.Shared.Return(_internalBuffer, true);
        _internalBuffer = null;
      }

      base.Dispose(disposing);
    }
  }
}
