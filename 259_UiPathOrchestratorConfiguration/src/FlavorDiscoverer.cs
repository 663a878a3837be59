/*
 * Looks up the active flavor name and the path of the flavors JSON file under keys
 * "UiPath:Orchestrator:Flavor" and "UiPath:Orchestrator:FlavorsPath". AppDomain data is checked
 * first, then environment variables.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Orchestrator.Configuration
{
    [ExcludeFromCodeCoverage]
    public static class FlavorDiscoverer
    {
        public const string Separator = ":";

        public const string Prefix = "UiPath" + Separator + "Orchestrator";

        internal static string GetFlavor() => GetEnvironmentVariable(Prefix + Separator + "Flavor");

        internal static string GetJsonFlavorsPath() => GetEnvironmentVariable(Prefix + Separator + "FlavorsPath");

        private static string GetEnvironmentVariable(string key, string defaultValue = null)
        {
            // Data set on the AppDomain takes priority, and a null or whitespace value falls
            // through to the environment variable.
            var value = AppDomain.CurrentDomain.GetData(key) as string;

            if (string.IsNullOrWhiteSpace(value))
                value = Environment.GetEnvironmentVariable(key);

            return value ?? defaultValue;
        }
    }
}
