using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UiPath.DatabaseOperations.DataMigration.Streaming;

/// <summary>
///     A text stream reader that reads in a sequential manner.
/// </summary>
public class TextSequentialStreamReader : ISequentialReader<char>, IDisposable
{
    private readonly Stream _source;
    private readonly int _chunkSize;
    private readonly bool _leaveOpen;

    private bool _disposed;

    /// <summary>
    ///     Instantiates the class.
    /// </summary>
    /// <param name="source">Source stream.</param>
    /// <param name="chunkSize">Chunk size.</param>
    /// <param name="leaveOpen">Whether to leave the source stream open or not.</param>
    public TextSequentialStreamReader(Stream source, int chunkSize, bool leaveOpen = false)
    {
        _source = source;
        _chunkSize = chunkSize;
        _leaveOpen = leaveOpen;
        _disposed = false;
    }

    /// <summary>
    ///     Retrieves the data from the source stream in chunks of at most the configured chunk size.
    ///     A full chunk is returned in a buffer that is reused and cleared between iterations, while
    ///     a shorter chunk is returned as a copy trimmed to the length of the data actually read.
    /// </summary>
    /// <param name="token">Cancellation token.</param>
    /// <returns>Data chunks.</returns>
    public async IAsyncEnumerable<char[]> GetNextChunkAsync(
        [EnumeratorCancellation] CancellationToken token)
    {
        CheckIfDisposed();

        var buffer = new char[_chunkSize];
        // The final true argument leaves _source open when this StreamReader is disposed, so only
        // Dispose decides whether the source is closed.
        using var reader = new StreamReader(_source, DefaultValues.Encoding, false, _chunkSize, true);

        while (true)
        {
            CheckIfDisposed();
            token.ThrowIfCancellationRequested();

            var read = await reader.ReadAsync(buffer, 0, _chunkSize);

            if (read == 0) break;

            // A full chunk hands out the shared buffer itself, so a caller must use it before
            // asking for the next chunk. A partial chunk is copied at its exact length, so no
            // stale chars follow the data.
            yield return read < _chunkSize
                ? buffer.AsSpan(0, read).ToArray()
                : buffer;

            // Clearing after the yield means the caller has already used a full chunk before it is
            // overwritten.
            Array.Clear(buffer, 0, read);

            if (read <= 0) break;
        }
    }

    public void Dispose()
    {
        if (_disposed) return;

        if (!_leaveOpen) _source?.Dispose();

        _disposed = true;
    }

    private void CheckIfDisposed()
    {
        if (_disposed) throw new ObjectDisposedException(nameof(TextSequentialStreamReader));
    }
}
