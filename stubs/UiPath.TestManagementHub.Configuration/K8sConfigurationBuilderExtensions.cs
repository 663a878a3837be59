// Stand-in for the maker's settings library: the settings that a deployment adds beside the
// settings files. Written from part 231's caller only: here they are the program's command-line
// arguments (--Section:Key=value), added after the files so that they win over them.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace UiPath.TestManagementHub.Configuration.K8s
{
    public static class ConfigurationBuilderExtensions
    {
        public static IConfigurationBuilder LoadAdditionalConfigs(IConfigurationBuilder builder, IHostEnvironment environment, string[] args) =>
            args is { Length: > 0 } ? builder.AddCommandLine(args) : builder;
    }
}
