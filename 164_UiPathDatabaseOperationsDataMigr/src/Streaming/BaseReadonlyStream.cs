using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DatabaseOperations.DataMigration.Streaming
{
  /// <summary>
  /// A forward-only, read-only stream. Subclasses read in <see cref="ReadAsyncInternal"/> and mark
  /// <see cref="EndReached"/>; every chunk handed out passes through <see cref="PerformPostReadActions"/>.
  /// Bytes given back by <see cref="Reset"/> are handed out again before the source is read further.
  /// </summary>
  public abstract class BaseReadonlyStream : Stream
  {
    private byte[] _replay = Array.Empty<byte>();
    private int _replayPosition;

    protected bool Disposed { get; private set; }

    protected bool EndReached { get; set; }

    protected abstract Task<int> ReadAsyncInternal(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

    protected virtual void PerformPostReadActions(byte[] buffer, int offset, int count)
    {
    }

    /// <summary>
    /// Gives back bytes already read, so the next reads start again from the first of them.
    /// </summary>
    internal virtual void Reset(byte[] consumedBytes)
    {
      CheckIfDisposed();
      _replay = consumedBytes ?? Array.Empty<byte>();
      _replayPosition = 0;
      EndReached = false;
    }

    public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
      CheckIfDisposed();
      var replayed = Math.Min(count, _replay.Length - _replayPosition);
      if (replayed > 0)
      {
        Array.Copy(_replay, _replayPosition, buffer, offset, replayed);
        _replayPosition += replayed;
      }

      var read = replayed < count ? await ReadAsyncInternal(buffer, offset + replayed, count - replayed, cancellationToken) : 0;
      PerformPostReadActions(buffer, offset, replayed + read);
      return replayed + read;
    }

    public override int Read(byte[] buffer, int offset, int count) => ReadAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();

    public override bool CanRead => !Disposed;

    public override bool CanSeek => false;

    public override bool CanWrite => false;

    public override long Length => throw new NotSupportedException();

    public override long Position
    {
      get => throw new NotSupportedException();
      set => throw new NotSupportedException();
    }

    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

    public override void SetLength(long value) => throw new NotSupportedException();

    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected void CheckIfDisposed()
    {
      if (Disposed)
      {
        throw new ObjectDisposedException(GetType().Name);
      }
    }

    protected override void Dispose(bool disposing)
    {
      Disposed = true;
      base.Dispose(disposing);
    }
  }
}
