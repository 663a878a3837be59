/*
 * Loads and saves config entries grouped under a key that the key generator builds from browser
 * type, URL and application. Both methods do nothing when that key is null. Saving reads the
 * stored config, replaces the first matching entry or appends the new one, then writes the whole
 * config back.
 */
using UiPath.UIAutomationNext.API.Models;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services
{
    internal class ConfigDataService : IConfigDataService
    {
        private readonly IKeyGeneratorService _keyGeneratorService;
        private readonly IPersistenceService _persistenceService;

        public ConfigDataService(IKeyGeneratorService keyGeneratorService, IPersistenceService persistenceService)
        {
            _keyGeneratorService = keyGeneratorService;
            _persistenceService = persistenceService;
        }

        /// <summary>
        /// Returns null rather than an empty sequence when no key can be built or nothing is stored
        /// under it.
        /// </summary>
        public async Task<IEnumerable<IConfigDataEntry>> GetConfigDataEntries<TConfigData>(TargetAppDto targetApp, ConfigDataType type)
            where TConfigData : IConfigData, new()
        {
            var key = GetKeyFrom(targetApp);

            if (key is null)
            {
                return null;
            }

            var configData = await _persistenceService.GetConfigDataAsync<TConfigData>(key, type);
            return configData?.Entries;
        }

        public async Task SaveConfigDataEntry<TConfigData>(IConfigDataEntry configDataEntry, ConfigDataType type)
            where TConfigData : IConfigData, new()
        {
            var key = GetKeyFrom(configDataEntry);

            if (key is null)
            {
                return;
            }

            var configData = await _persistenceService.GetConfigDataAsync<TConfigData>(key, type);

            if (configData is null)
            {
                // The first save under a key creates a config that holds only this entry.
                configData = new TConfigData { Entries = [configDataEntry]};
            }
            else
            {
                var configEntries = configData.Entries;
                // Each stored entry's Matches is called with the new entry, so the stored entry's
                // rules decide. If a matching target is stored at position 1, position 1 is
                // overwritten; an unmatched target is appended.
                var configEntryIndex = IndexOfConfigEntry(configDataEntry, configData);

                if (configEntryIndex > -1)
                {
                    configEntries[configEntryIndex] = configDataEntry;
                }
                else
                {
                    configEntries.Add(configDataEntry);
                }

                configData.Entries = configEntries;
            }

            // The whole config is written back even when only one entry changed.
            await _persistenceService.SaveConfigDataAsync(key, configData, type);
        }

        private string? GetKeyFrom(TargetAppDto targetApp)
        {
            return _keyGeneratorService.GetKey(targetApp.BrowserType, targetApp.Url, targetApp.Application);
        }

        private string? GetKeyFrom(IConfigDataEntry configEntry)
        {
            return _keyGeneratorService.GetKey(configEntry.BrowserType, configEntry.Url, configEntry.Application);
        }

        private static int IndexOfConfigEntry(IConfigDataEntry configEntry, IConfigData config)
        {
            return config.Entries.IndexOf(e => e.Matches(configEntry));
        }
    }
}
