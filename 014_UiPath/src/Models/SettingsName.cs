/*
 * Setting names such as the NuGet key and feed, server URL, robot key, tracing and resolution;
 * several of them match ExecSetting names.
 */
namespace UiPath.Models
{
    public enum SettingsName
    {
        NuGetApiKey,
        NuGetServerUrl,
        ActivitiesFeed,
        UiPathServerUrl,
        LowLevelTracing,
        RobotKey,
        ConnectionString,
        TracingLevel,
        LoginToConsole,
        ResolutionWidth,
        ResolutionHeight,
        ResolutionDepth,
    }
}
