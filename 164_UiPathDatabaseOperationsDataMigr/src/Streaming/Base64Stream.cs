/*
 * Converts a source stream to or from Base64 as it is read, and inherits checksum handling from
 * BaseChecksummedStream. Each ReadAsyncInternal call first transforms bytes left in a pooled
 * buffer by the previous call. It then reads a source chunk sized to fill the caller's remaining
 * count, transforms it with System.Buffers.Text.Base64 and keeps whatever did not fit as
 * leftovers. The fields _consumed and _leftoverCount carry that position from one call to the
 * next, so calls must not overlap. Only the async path is supported; the synchronous Read throws.
 */
using System;
using System.Buffers;
using System.Buffers.Text;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DatabaseOperations.DataMigration.Streaming
{
  public sealed class Base64Stream : BaseChecksummedStream
  {
    /// <summary>
    /// Output room below which a call returns what it already has instead of reading the source: 4
    /// when decoding, 3 when encoding (see the check in ReadAsyncInternal).
    /// </summary>
    private const int DecodeMinLength = 4;
    private const int EncodeMinLength = 3;

    private readonly BinaryOperation _operation;
    private readonly Stream _source;

    private byte[] _internalBuffer;
    private int _leftoverCount;
    private int _consumed;

    public Base64Stream(Stream source, BinaryOperation operation)
    {
      _source = source;
      _operation = operation;

      _leftoverCount = 0;
      _consumed = 0;
    }

    protected override async Task<int> ReadAsyncInternal(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
      if (EndReached)
      {
        return 0;
      }

      // Number of source bytes to request so the result fills count. Encoding 300 output bytes
      // needs 225 input bytes; decoding into 300 output bytes needs 400 Base64 bytes.
      var readCount = _operation == BinaryOperation.Encode
        ? Base64.GetMaxDecodedFromUtf8Length(count)
        : Base64.GetMaxEncodedToUtf8Length(count);
      var totalBytesWritten = 0;

      if (_internalBuffer != null)
      {
        if (_leftoverCount > 0)
        {
          // Leftovers are transformed with isFinal false, so an incomplete group stays in the
          // buffer; consumed and written then shift the window in both the pooled buffer and the
          // caller's buffer.
          var (consumed, written) = Transform(_internalBuffer.AsSpan(_consumed, _leftoverCount), buffer.AsSpan(offset, count), false);
          count -= written;
          offset += written;

          _leftoverCount -= consumed;
          _consumed += consumed;
          readCount -= consumed;

          totalBytesWritten += written;
        }

        // When the remaining room is under the minimum, only the leftover output is returned and
        // the source is not read.
        if (_operation == BinaryOperation.Encode && count < EncodeMinLength || _operation == BinaryOperation.Decode && count < DecodeMinLength)
        {
          return totalBytesWritten;
        }

        // A buffer smaller than readCount goes back to the pool cleared and a larger one is
        // rented; a rented array may be longer than requested.
        if (_internalBuffer.Length < readCount)
        {
          ArrayPool<byte>.Shared.Return(_internalBuffer, true);
          _internalBuffer = ArrayPool<byte>.Shared.Rent(readCount);
        }
      }
      else
      {
        _internalBuffer = ArrayPool<byte>.Shared.Rent(readCount);
      }


      // Keeps reading until readCount bytes arrive or the source ends, so a short result means the
      // source is exhausted.
      var read = await ReadFromSourceAsync(_internalBuffer, 0, readCount, cancellationToken);

      // At end of source, the leftovers get a final transform (isFinal true), which adds padding
      // when encoding; anything still unconsumed after that throws. EndReached is set only when
      // this call produced nothing, so a call that flushes returns its data and the following call
      // returns 0.
      if (read == 0)
      {
        if (_leftoverCount > 0)
        {
          var (consumed, written) = Transform(_internalBuffer.AsSpan(_consumed, _leftoverCount), buffer.AsSpan(offset, count), true);
          totalBytesWritten += written;
          _leftoverCount -= consumed;
          _consumed += consumed;

          if (_leftoverCount > 0)
          {
            throw new InvalidOperationException("");
          }
        }


        EndReached = totalBytesWritten == 0;
        return totalBytesWritten;
      }

      // isFinal is true when read < readCount, meaning the source ended within this chunk, so the
      // last partial group is finished now.
      var (transferred, writtenToDestination) = Transform(_internalBuffer.AsSpan(0, read), buffer.AsSpan(offset, count), read < readCount);

      // The unconsumed tail becomes the leftover. For example, 400 bytes read with 300 consumed
      // leaves 100 bytes starting at index 300.
      _consumed = transferred;
      _leftoverCount = read - transferred;

      totalBytesWritten += writtenToDestination;
      return totalBytesWritten;
    }

    private async Task<int> ReadFromSourceAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
      var total = 0;
      var requestByteCount = count;

      do
      {
        var r = await _source.ReadAsync(buffer, offset, requestByteCount, cancellationToken);

        if (r == 0)
        {
          break;
        }

        if (r < requestByteCount)
        {
          requestByteCount -= r;
          offset += r;
        }

        total += r;
      } while (total < count);

      return total;
    }

    /// <summary>
    /// Returns (input consumed, output written) from EncodeToUtf8 or DecodeFromUtf8; the
    /// OperationStatus is discarded, so callers go only by these counts.
    /// </summary>
    private (int, int) Transform(ReadOnlySpan<byte> source, Span<byte> target, bool isFinal)
    {
      if (_operation == BinaryOperation.Encode)
      {
        Base64.EncodeToUtf8(source, target, out var consumed, out var written, isFinal);
        return (consumed, written);
      }

      Base64.DecodeFromUtf8(source, target, out var decodeConsumed, out var decodeWritten, isFinal);
      return (decodeConsumed, decodeWritten);
    }

    /// <summary>
    /// Disposes the source and returns the pooled buffer cleared before the base disposal runs.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (Disposed)
      {
        return;
      }

      if (disposing)
      {
        _source?.Dispose();

        if (_internalBuffer != null)
        {
          ArrayPool<byte>.Shared.Return(_internalBuffer, true);
          _internalBuffer = null;
        }
      }

      base.Dispose(disposing);
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      throw new NotSupportedException();
    }
  }
}
