using System;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.Configuration.Services
{
    /// <summary>
    /// Answers the settings whose key paths Basic:PublicConfigKeys lists (separated by ';' or ','),
    /// with their current value; any other key gets null.
    /// </summary>
    public class PublicConfigurationReaderService : IPublicConfigurationReaderService
    {
        private readonly IConfiguration _configuration;
        private readonly IOptionsMonitor<BasicConfiguration> _basicConfiguration;

        public PublicConfigurationReaderService(IConfiguration configuration, IOptionsMonitor<BasicConfiguration> basicConfiguration)
        {
            _configuration = configuration;
            _basicConfiguration = basicConfiguration;
        }

        public object GetConfig(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            var publicKeys = (_basicConfiguration.CurrentValue.PublicConfigKeys ?? string.Empty)
                .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            return publicKeys.Contains(key, StringComparer.OrdinalIgnoreCase) ? _configuration[key] : null;
        }
    }
}
