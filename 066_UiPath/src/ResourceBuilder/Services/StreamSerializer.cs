/*
 * Serializes an object to JSON with the serializer registered as "PreservePropertyNames" and
 * returns it as a rewound in-memory stream inside a StreamSerializationResult. The result disposes
 * that stream only when the serializer was built with disposeStream set; otherwise the caller owns
 * it.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Services;

public class StreamSerializer: IStreamSerializer 
{
    private readonly IJsonSerializerFactory _jsonSerializerFactory;
    private readonly bool _disposeStream;
    public StreamSerializer(IJsonSerializerFactory jsonSerializerFactory, bool disposeStream)
    {
        _jsonSerializerFactory = jsonSerializerFactory;
        _disposeStream = disposeStream;
    }
    public async Task<StreamSerializationResult> SerializeAsync<T>(T data, CancellationToken cancellationToken)
    {
        var serializer = _jsonSerializerFactory.Get("PreservePropertyNames");
        var json = serializer.Serialize(data);
        var stream = new MemoryStream();
        // leaveOpen keeps the MemoryStream usable after the writer is disposed. The flush must
        // come before the rewind so all the text has reached the stream.
        using (var streamWriter = new StreamWriter(stream, leaveOpen: true))
        {
            await streamWriter.WriteAsync(json);
            await streamWriter.FlushAsync(cancellationToken);
            stream.Seek(0, SeekOrigin.Begin); // Ensure the stream position is reset for reading
        }
        return new StreamSerializationResult(stream, _disposeStream);
    }
}

public class StreamSerializationResult : IDisposable
{
    private readonly Stream stream;
    private readonly bool _disposeStream;

    public StreamSerializationResult(Stream stream, bool disposeStream)
    {
        this.stream = stream;
        _disposeStream = disposeStream;
        Stream = stream;
    }

    public Stream Stream { get; }
    /// <summary>
    /// Does nothing when disposeStream is false, leaving the caller to close Stream.
    /// </summary>
    public void Dispose()
    {
        if (_disposeStream)
        {
            stream.Dispose();
        }
    }
}
