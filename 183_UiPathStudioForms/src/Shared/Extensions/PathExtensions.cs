namespace UiPath.Shared.Extensions;

internal static class PathExtensions
{
    /// <summary>The path relative to basePath (see the studio contracts' path helpers).</summary>
    public static string MakeRelative(this string path, string basePath) => UiPath.Project.PathExtensions.MakeRelative(path, basePath);
}
