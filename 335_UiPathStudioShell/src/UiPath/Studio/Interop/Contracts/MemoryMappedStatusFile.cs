using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Text.Json;

namespace UiPath.Studio.Interop.Contracts;

/// <summary>
/// Writes Studio status to a memory-mapped status file.
/// Buffer layout: 4-byte int32 byte-length at offset 0, followed by the UTF-8 JSON bytes starting
/// at offset 4. Reserves a 4096-byte region.
/// </summary>
public sealed class MemoryMappedStatusFile : IDisposable
{
    /// <summary>
    /// The whole status must fit here: 4 bytes of length plus the JSON, so at most 4092 payload
    /// bytes.
    /// </summary>
    private const int Capacity = 4096;

    private readonly string _statusFilePath;
    private readonly MemoryMappedFile _mmf;
    private bool _disposed;
    private readonly object _sync = new();

    public MemoryMappedStatusFile(string statusFilePath)
    {
        _statusFilePath = statusFilePath;
        // FileMode.Create truncates any leftover file from an earlier process with the same path.
        _mmf = MemoryMappedFile.CreateFromFile(
            _statusFilePath,
            FileMode.Create,
            mapName: null,
            capacity: Capacity);
    }

    public string StatusFilePath => _statusFilePath;

    public void WriteStatus(IStudioStatus status)
    {
        lock (_sync)
        {
            if (_disposed) return;

            // Serialized via the interface type, so only IStudioStatus members are written, not
            // extra properties of the concrete record.
            var json = JsonSerializer.Serialize(status);
            var utf8 = Encoding.UTF8.GetBytes(json);

            using var accessor = _mmf.CreateViewAccessor();
            // int32 byte-length prefix at offset 0, payload at offset 4.
            accessor.Write(0L, utf8.Length);
            accessor.WriteArray(4L, utf8, 0, utf8.Length);
        }
    }

    public void Dispose()
    {
        lock (_sync)
        {
            // The flag is set under the lock so a WriteStatus in flight finishes before the map is
            // disposed, and later writes return early.
            if (_disposed) return;
            _disposed = true;
        }

        _mmf.Dispose();

        // Best-effort cleanup of the on-disk status file.
        try
        {
            File.Delete(_statusFilePath);
        }
        catch
        {
            // ignored — file may be locked or already gone
        }
    }
}
