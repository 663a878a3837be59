using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Configuration.Services;

namespace UiPath.TestManagementHub.Configuration
{
    /// <summary>
    /// The configuration module: the reader of the settings that anonymous callers may see.
    /// </summary>
    public static class ConfigurationServiceProviderSetup
    {
        public static void AddConfiguration(IServiceCollection services)
        {
            services.AddSingleton<IPublicConfigurationReaderService, PublicConfigurationReaderService>();
        }

        /// <summary>
        /// The module maps no objects of its own.
        /// </summary>
        public static void AddMappingProfiles(IMapperConfigurationExpression mc)
        {
        }
    }
}
