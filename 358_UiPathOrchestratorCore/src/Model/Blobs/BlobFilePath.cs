using System;
using System.Linq;

namespace UiPath.Orchestrator.Core.Model.Blobs;

/// <summary>
/// A file's path inside a bucket, as its folder segments and file name; backslashes and slashes
/// both separate segments.
/// </summary>
public sealed class BlobFilePath
{
    private static readonly char[] Separators = { '\\', '/' };

    private BlobFilePath(string[] segments)
    {
        Segments = segments;
    }

    public string[] Segments { get; }

    public string FileName => Segments.LastOrDefault();

    public static BlobFilePath Parse(string path)
    {
        var segments = (path ?? throw new ArgumentNullException(nameof(path))).Split(Separators, StringSplitOptions.RemoveEmptyEntries);
        if (segments.Length == 0)
        {
            throw new ArgumentException("The path names no file.", nameof(path));
        }

        return new BlobFilePath(segments);
    }

    /// <summary>
    /// A directory's path: unlike a file's, it may name no segment at all (the bucket's root).
    /// </summary>
    public static BlobFilePath ParseDirectory(string path) =>
        new((path ?? throw new ArgumentNullException(nameof(path))).Split(Separators, StringSplitOptions.RemoveEmptyEntries));

    public string ToString(char separator) => string.Join(separator, Segments);

    public override string ToString() => ToString('/');
}
