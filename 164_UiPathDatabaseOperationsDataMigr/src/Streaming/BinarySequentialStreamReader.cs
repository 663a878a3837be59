/*
 * Reads a stream as an async sequence of byte arrays of at most chunkSize bytes, stopping when a
 * read returns 0. Every full chunk is the same reused array, so a consumer that keeps one must
 * copy it before resuming. The source is disposed with the reader unless leaveOpen is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UiPath.DatabaseOperations.DataMigration.Streaming
{
  public class BinarySequentialStreamReader : ISequentialReader<byte>, IDisposable
  {
    private readonly Stream _source;
    private readonly int _chunkSize;
    private readonly bool _leaveOpen;

    private bool _disposed;

    public BinarySequentialStreamReader(Stream source, int chunkSize, bool leaveOpen = false)
    {
      _source = source;
      _chunkSize = chunkSize;
      _leaveOpen = leaveOpen;

      _disposed = false;
    }

    public async IAsyncEnumerable<byte[]> GetNextChunkAsync([EnumeratorCancellation] CancellationToken token)
    {
      CheckIfDisposed();

      var buffer = new byte[_chunkSize];

      while (true)
      {
        token.ThrowIfCancellationRequested();
        CheckIfDisposed();
        var read = await _source.ReadAsync(buffer, 0, _chunkSize, token);

        if (read == 0)
        {
          break;
        }

        // A full read yields the shared buffer itself, while a short read yields a new copy of
        // just the bytes read. For example, chunkSize 1024 with 100 bytes read gives a fresh
        // 100-byte array.
        yield return read < _chunkSize ? buffer.AsSpan(0, read).ToArray() : buffer;

        // Runs only after the consumer resumes the enumeration, and clears the shared buffer
        // before the next read.
        Array.Clear(buffer, 0, read);
      }
    }

    public void Dispose()
    {
      if (_disposed)
      {
        return;
      }

      if (!_leaveOpen)
      {
        _source?.Dispose();
      }

      _disposed = true;
    }

    private void CheckIfDisposed()
    {
      if (_disposed)
      {
        throw new ObjectDisposedException(nameof(BinarySequentialStreamReader));
      }
    }
  }
}
