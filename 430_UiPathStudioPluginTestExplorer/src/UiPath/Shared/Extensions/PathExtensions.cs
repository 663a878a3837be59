using System;
using System.IO;

namespace UiPath.Shared.Extensions;

internal static class PathExtensions
{
    /// <summary>
    /// The path relative to basePath (see the studio contracts' path helpers), with a leading
    /// separator when <paramref name="withLeadingSeparator"/>.
    /// </summary>
    public static string MakeRelative(this string path, string basePath, bool withLeadingSeparator)
    {
        var relative = UiPath.Project.PathExtensions.MakeRelative(path, basePath);
        return withLeadingSeparator ? Path.DirectorySeparatorChar + relative : relative;
    }

    /// <summary>The path under basePath; a rooted path stays as it is.</summary>
    public static string MakeAbsolute(this string path, string basePath) => Path.IsPathRooted(path) ? path : Path.Combine(basePath, path);

    /// <summary>Whether the path ends in the extension (with its dot), ignoring case.</summary>
    public static bool HasExtension(this string path, string extension)
        => !string.IsNullOrEmpty(path) && string.Equals(Path.GetExtension(path), extension, StringComparison.OrdinalIgnoreCase);

    /// <summary>The path with the extension appended, unless it already ends in it.</summary>
    public static string AddExtension(this string path, string extension)
        => path.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? path : path + extension;
}
