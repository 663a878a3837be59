using System.IO.Abstractions;

namespace UiPath.Studio.CodedWorkflows.Analyzer.Utils;

internal static class FileSystemWatcherFactoryExtensions
{
    /// <summary>
    /// The watcher of a folder, as older versions of the file system abstractions made it; the
    /// served version names this New.
    /// </summary>
    public static FileSystemWatcherBase FromPath(this IFileSystemWatcherFactory factory, string path) =>
        (FileSystemWatcherBase)factory.New(path);
}
