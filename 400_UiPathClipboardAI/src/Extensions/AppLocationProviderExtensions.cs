/*
 * Builds a path below the provider's AppLocation with Path.Combine. A null AppLocation becomes an
 * empty string, so the call then returns relativePath unchanged.
 */
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Extensions;

internal static class AppLocationProviderExtensions
{
    public static string GetAppRelativeLocation(this IAppLocationProvider provider, string relativePath)
    {
        return Path.Combine(provider.AppLocation ?? string.Empty, relativePath);
    }
}
