/*
 * Builds cache strategy names of the form "rb-sdk-{prefix}:{application version}", so each
 * application version yields distinct names for the meta and rsx strategies.
 */
using UiPath.ResourceBuilder.Config;

namespace UiPath.ResourceBuilder.Services;

public static class CacheConstants
{
    private static string AppVersionPrefix(string prefix) =>
       string.Join(':', $"rb-sdk-{prefix}", VersionConfig.ApplicationVersion);

    public static readonly string ResourceMetadataStrategy = AppVersionPrefix("meta");
    public static readonly string TranslationsStrategy = AppVersionPrefix("rsx");
} 
