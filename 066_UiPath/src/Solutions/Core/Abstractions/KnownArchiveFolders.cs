/*
 * Folder name constants. Unlike KnownArchiveFileNames, these are const, so their values are
 * compiled into callers.
 */
using System.Text.Json;

namespace UiPath.Solutions.Core.Abstractions;

public class KnownArchiveFolders
{
    public const string Files = "files";
    public const string Configurations = "configurations";

    public const string DefaultConfiguration = "default";

    public const string ResourceFiles = "ResourceFiles";
}
