/*
 * Static shortcut to the version string held by the VersionInfo singleton.
 */
namespace UiPath.ResourceBuilder.Config;

public static class VersionConfig
{
    public static string ApplicationVersion => VersionInfo.Instance.ApplicationVersion;
}
