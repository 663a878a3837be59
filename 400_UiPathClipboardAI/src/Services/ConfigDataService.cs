/*
 * Loads and saves configuration entries for each target through the persistence service. Both
 * methods derive a storage key from the browser type, URL and application. If no key comes back
 * they do nothing, and reading returns null. Saving is an upsert: it loads the stored set,
 * replaces the entry that Matches the new one or appends it, then writes the whole set back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.API.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services;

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
    /// Null means either that this target produced no key or that nothing is stored under it.
    /// </summary>
    public async Task<IEnumerable<IConfigDataEntry>> GetConfigDataEntries<TConfigData>(TargetAppDto targetApp, ConfigDataType type) where TConfigData : IConfigData, new()
    {
        var key = GetKeyFrom(targetApp);
        if (key == null)
        {
            return null;
        }
        var data = await _persistenceService.GetConfigDataAsync<TConfigData>(key, type);
        return data?.Entries;
    }

    public async Task SaveConfigDataEntry<TConfigData>(IConfigDataEntry configDataEntry, ConfigDataType type) where TConfigData : IConfigData, new()
    {
        var key = GetKeyFrom(configDataEntry);
        if (key == null)
        {
            return;
        }
        var data = await _persistenceService.GetConfigDataAsync<TConfigData>(key, type);
        if (data is null)
        {
            // The first entry for a key creates a new set holding only that entry.
            data = new TConfigData
            {
                Entries = new List<IConfigDataEntry> { configDataEntry }
            };
        }
        else
        {
            var entries = data.Entries;
            // Example: stored entries [A, B], where B Matches the new entry C, give [A, C]; if
            // none match, the result is [A, B, C].
            var index = IndexOfConfigEntry(configDataEntry, data);
            if (index > -1)
            {
                entries[index] = configDataEntry;
            }
            else
            {
                entries.Add(configDataEntry);
            }
            data.Entries = entries;
        }
        await _persistenceService.SaveConfigDataAsync(key, data, type);
    }

    private string GetKeyFrom(TargetAppDto targetApp)
    {
        return _keyGeneratorService.GetKey(targetApp.BrowserType, targetApp.Url, targetApp.Application);
    }

    private string GetKeyFrom(IConfigDataEntry configEntry)
    {
        return _keyGeneratorService.GetKey(configEntry.BrowserType, configEntry.Url, configEntry.Application);
    }

    /// <summary>
    /// Matching uses each entry's own Matches rule rather than equality; -1 means no match.
    /// </summary>
    private static int IndexOfConfigEntry(IConfigDataEntry configEntry, IConfigData config)
    {
        return config.Entries.IndexOf(e => e.Matches(configEntry));
    }
}
