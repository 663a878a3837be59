/*
 * Wraps a serialized stream with an optional file name and content type so it can be passed as a
 * file parameter. Dispose delegates to the serialization result that supplied Data rather than
 * disposing the stream itself.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using UiPath.Solutions.Core.Abstractions.Bindings;


namespace UiPath.ResourceBuilder.Services;

public class DisposableFileParameter : IDisposable
{
    private StreamSerializationResult _streamResult;

    public DisposableFileParameter(StreamSerializationResult streamResult, string? fileName = null, string? contentType = null)
    {
        _streamResult = streamResult;
        Data = _streamResult.Stream;
        FileName = fileName;
        ContentType = contentType;
    }

    public Stream Data { get; private set; }
    public string? FileName { get; private set; }
    public string? ContentType { get; private set; }

    public void Dispose()
    {
        _streamResult.Dispose();
    }
}
