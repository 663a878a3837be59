/*
 * Wraps an inner stream, fills each request as fully as that stream allows, and disposes the inner
 * stream along with itself. Both read paths loop over short inner reads and set EndReached when
 * fewer than count bytes came back. Only the synchronous Read also hashes the delivered range
 * through PerformPostReadActions. A null inner stream reads as empty.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DatabaseOperations.DataMigration.Streaming
{
  public class ChecksummedStream : BaseChecksummedStream
  {
    private readonly Stream _inner;

    public ChecksummedStream(Stream inner)
    {
      _inner = inner;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      CheckIfDisposed();

      if (_inner is null)
      {
        return 0;
      }

      var total = 0;
      var originalOffset = offset;
      var originalCount = count;

      // Each pass reads into the unfilled part of the buffer. For example, count 100 with reads of
      // 60 then 40 fills positions 0 to 59, then 60 to 99.
      do
      {
        var bytesRead = _inner.Read(buffer, originalOffset, originalCount);

        if (bytesRead == 0)
        {
          break;
        }

        if (bytesRead < originalCount)
        {
          originalCount -= bytesRead;
          originalOffset += bytesRead;
        }

        total += bytesRead;
      } while (total < count);

      // Only a short total marks the end. A source whose length is an exact multiple of count
      // therefore ends on a later call that reads 0 bytes.
      EndReached = total < count;
      // Hashes from the caller's starting offset across all bytes delivered by this call.
      PerformPostReadActions(buffer, offset, total);

      return total;
    }

    protected override async Task<int> ReadAsyncInternal(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
      if (_inner is null)
      {
        return 0;
      }

      var total = 0;
      var requestBytesCount = count;

      do
      {
        var bytesRead = await _inner.ReadAsync(buffer, offset, requestBytesCount, cancellationToken);

        if (bytesRead == 0)
        {
          break;
        }

        if (bytesRead < requestBytesCount)
        {
          requestBytesCount -= bytesRead;
          offset += bytesRead;
        }

        total += bytesRead;
      } while (total < count);

      // Same end rule as Read; no hashing is done on this path.
      EndReached = total < count;
      return total;
    }

    protected override void Dispose(bool disposing)
    {
      if (Disposed)
      {
        return;
      }

      if (disposing)
      {
        _inner?.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
