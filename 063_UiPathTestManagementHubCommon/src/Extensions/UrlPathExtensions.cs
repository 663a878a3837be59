namespace UiPath.TestManagementHub.Common.Extensions;

public static class UrlPathExtensions
{
    /// <summary>
    /// Joins the base url and the segments with single slashes; an empty segment leaves a trailing
    /// slash.
    /// </summary>
    public static string CombineAsUrlPath(this string baseUrl, params string[] segments)
        => baseUrl.TrimEnd('/') + "/" + string.Join("/", segments.Select(segment => segment.Trim('/')));
}
