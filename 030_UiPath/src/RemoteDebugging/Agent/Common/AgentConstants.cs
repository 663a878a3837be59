/*
 * Holds fixed names the agent relies on: the logging config file, the project manifest file, and
 * the default package sources it can restore from.
 */
namespace UiPath.RemoteDebugging.Agent.Common;

public static class AgentConstants
{
    public const string NLogConfigFile = "Agent.NLog.config";

    public const string ProjectJsonName = "project.json";

    /// <summary>
    /// Windows SDK package folders come first, then remote v3 feed index URLs, so any consumer of
    /// this sequence must accept both local paths and URLs as package sources.
    /// </summary>
    public static readonly IEnumerable<string> PredefinesPackageSources = new List<string>() { @"C:\Program Files (x86)\Microsoft SDKs\NuGetPackages\",
                                                                                               @"C:\Program Files\Microsoft SDKs\NuGetPackages\",
                                                                                               @"https://api.nuget.org/v3/index.json",
                                                                                               @"https://pkgs.dev.azure.com/example-org/Public.Feeds/_packaging/Vendor-Feed/nuget/v3/index.json",
                                                                                               @"https://gallery.feeds.example/api/v3/index.json"
                                                                                             };
}
