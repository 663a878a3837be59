/*
 * Defines the application's ABP settings and takes each default value from the appSettings section
 * of the configuration file. Every key is application-scoped, and LoggingIndex may also be set per
 * tenant.
 */
using System.Collections.Generic;
using System.Configuration;
using Abp.Configuration;

namespace UiPath.Core.Services.Configuration
{
    public class UiSettingProvider : SettingProvider
    {
        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context)
        {
            return new List<SettingDefinition>
            {
                GetSetting("ConfigurationUrl", SettingScopes.Application),
                GetSetting("DeploymentUrl", SettingScopes.Application),
                GetSetting("MonitoringUrl", SettingScopes.Application),
                GetSetting("NotificationHubUrl", SettingScopes.Application),
                GetSetting("LoggingUrl", SettingScopes.Application),
                GetSetting("QueuesSvcUrl", SettingScopes.Application),
                GetSetting("apiKey", SettingScopes.Application),
                GetSetting("LoggingIndex", SettingScopes.Application | SettingScopes.Tenant)
            };
        }

        /// <summary>
        /// Scopes defaults to Application, though each call in GetSettingDefinitions passes it
        /// explicitly.
        /// </summary>
        private SettingDefinition GetSetting(string key, SettingScopes scopes = SettingScopes.Application)
        {
            // A key missing from the config gives null here.
            var value = ConfigurationManager.AppSettings[key];
            if (value == null)
            {
                // Null is replaced with an empty string, so every setting gets a non-null default.
                value = string.Empty;
            }

            return new SettingDefinition(key, defaultValue: value, scopes: scopes);
        }
    }
}
