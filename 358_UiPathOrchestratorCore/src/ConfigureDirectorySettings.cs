/*
 * Reads Active Directory search settings from ISettingsProvider into DirectorySettings. Each
 * numeric value is clamped into a fixed range, so an out-of-range setting is pulled to the nearest
 * bound instead of being rejected.
 */
using System;
using Abp.Dependency;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.Settings;

namespace UiPath.Orchestrator.Core
{
    public class ConfigureDirectorySettings : IConfigureOptions<DirectorySettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureDirectorySettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(DirectorySettings options)
        {
            // Clamped to 1..100: a stored 0 becomes 1, 250 becomes 100, and a missing key gives 1.
            // The size limit below works the same way over 1..1000, with default 20.
            options.SearchInputMinimumLength = Math.Max(
                1,
                Math.Min(
                    100,
                    _settingsProvider.GetInt("ActiveDirectory.SearchInputMinimumLength", 1)));

            options.SearchResultsSizeLimit = Math.Max(
                1,
                Math.Min(
                    1000,
                    _settingsProvider.GetInt("ActiveDirectory.SearchResultsSizeLimit", 20)));

            // The range is -1..120 with default 30, so -10 becomes -1 and 300 becomes 120. -1 is
            // the lowest value let through.
            options.SearchResultsTimeLimit = Math.Max(
                -1,
                Math.Min(
                    120,
                    _settingsProvider.GetInt("ActiveDirectory.SearchResultsTimeLimitSeconds", 30)));

            options.UseNativeDomainResolver = _settingsProvider.GetBool("ActiveDirectory.UseNativeDomainResolver", true);
            options.IntegrationEnabled = _settingsProvider.AdIntegrationEnabled();
        }
    }
}
