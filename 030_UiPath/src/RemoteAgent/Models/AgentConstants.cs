/*
 * Holds fixed agent settings: the NLog configuration file name and a default list of package
 * sources.
 */
using System.Collections.Generic;

namespace UiPath.RemoteAgent.Models
{
    public static class AgentConstants
    {
        public const string NLogConfigFile = "Agent.NLog.config";

        /// <summary>
        /// The list holds two local SDK folders followed by three remote v3 feed indexes.
        /// </summary>
        public static readonly IEnumerable<string> PredefinesPackageSources = new List<string>
        {
            @"C:\Program Files (x86)\Microsoft SDKs\NuGetPackages\",
            @"C:\Program Files\Microsoft SDKs\NuGetPackages\",
            @"https://api.nuget.org/v3/index.json",
            @"https://packages.example/Public.Feeds/_packaging/Official/nuget/v3/index.json",
            @"https://gallery.example/api/v3/index.json",
        };
    }
}
