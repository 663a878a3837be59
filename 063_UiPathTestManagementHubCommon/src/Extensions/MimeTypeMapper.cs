using Microsoft.AspNetCore.StaticFiles;

namespace UiPath.TestManagementHub.Common.Extensions;

/// <summary>
/// File extensions for content types, from ASP.NET Core's table of known types.
/// </summary>
public static class MimeTypeMapper
{
    private static readonly Dictionary<string, string> Extensions = BuildExtensions();

    /// <summary>
    /// The extension (with its dot) of a content type, such as ".png" for "image/png"; null for a
    /// missing or unknown type. Parameters such as "; charset=utf-8" are ignored.
    /// </summary>
    public static string GetExtensionFor(string contentType)
    {
        if (string.IsNullOrWhiteSpace(contentType))
        {
            return null;
        }

        var mediaType = contentType.Split(';')[0].Trim();
        return Extensions.TryGetValue(mediaType, out var extension) ? extension : null;
    }

    private static Dictionary<string, string> BuildExtensions()
    {
        var extensions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // The table lists several extensions for some types (".jpg", ".jpeg", ".jpe"); the first
        // one in its order is kept.
        foreach (var (extension, mediaType) in new FileExtensionContentTypeProvider().Mappings)
        {
            extensions.TryAdd(mediaType, extension);
        }

        return extensions;
    }
}
