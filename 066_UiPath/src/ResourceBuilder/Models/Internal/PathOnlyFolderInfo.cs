/*
 * Immutable pair of a folder key and its path, both set in the constructor.
 */
using System;

namespace UiPath.ResourceBuilder.Models.Internal;

public class PathOnlyFolderInfo
{
    public PathOnlyFolderInfo(Guid key, string path)
    {
        Key = key;
        Path = path;
    }

    public Guid Key { get; }

    public string Path { get; }
}
