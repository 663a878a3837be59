/*
 * Configuration source whose provider reads environment variables under a flavor- and
 * section-specific prefix.
 */
using Microsoft.Extensions.Configuration;

namespace UiPath.Orchestrator.Configuration
{
    public class FlavorEnvVarConfigurationSource : IConfigurationSource
    {
        public string SectionName { get; set; }

        public string Flavor { get; set; }

        public IConfigurationProvider Build(IConfigurationBuilder builder)
        {
            // For example, Flavor "Cloud" and SectionName "appSettings" give the prefix
            // "UiPath:Orchestrator:Cloud:appSettings:".
            var prefix = string.Join(
                FlavorDiscoverer.Separator,
                FlavorDiscoverer.Prefix,
                Flavor,
                SectionName) + FlavorDiscoverer.Separator;

            return new EnvVarConfigurationProvider(prefix, SectionName);
        }
    }
}
