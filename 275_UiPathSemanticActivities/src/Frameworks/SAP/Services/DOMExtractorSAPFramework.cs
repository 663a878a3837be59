/*
 * Runs SAP-specific element typing and table extraction over a DOM cache by routing cached
 * elements to per-variant extractors. Each public call first fetches the SAP configuration from
 * the server configuration service and does nothing when it is null. Elements with a node are
 * grouped by their FrameworkVariant. A group is handed on only when an extractor is registered
 * under that variant number and the configuration has a MatchData entry whose Variant casts to the
 * same number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Frameworks.SAP.Contracts;
using UiPath.Semantic.Activities.Frameworks.SAP.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Services;

internal class DOMExtractorSAPFramework : IDOMExtractorFramework
{
    /// <summary>
    /// Keyed by framework variant number. Only keys 1 and 2 are filled, in the constructor, so any
    /// other variant, including 0, has no extractor.
    /// </summary>
    private readonly Dictionary<int, ISAPExtractor> _extractors = new Dictionary<int, ISAPExtractor>();
    private readonly IServerConfigurationService _serverConfigurationService;

    public DOMExtractorSAPFramework(IDriverService driverService, IServerConfigurationService serverConfigurationService, ITaggedLoggerFactory loggerFactory)
    {
        _serverConfigurationService = serverConfigurationService;
        _extractors[1] = new SAPFioriExtractor(driverService, loggerFactory);
        _extractors[2] = new SAPWebGuiExtractor(driverService, loggerFactory);
    }

    public async Task UpdateElementsAsync(
        DOMCache cache,
        CancellationToken token)
    {
        var config = await GetConfigurationFromServerAsync(token);
        if(config == null)
            return;

        var variantedElementsPerFrameworkVariant = cache.Elements
            .Where(data => data.Node != null)
            .GroupBy(data => data.FrameworkVariant)
            .ToDictionary(group => group.Key, group => group);
        // Variant-0 elements are appended to every handled variant group, so one such element can
        // be processed by more than one extractor. If all elements are variant 0, the only group
        // has key 0 and nothing runs.
        var elementsWithNoFrameworkVariant = cache.Elements
            .Where(data => data.Node != null)
            .Where(data => data.FrameworkVariant == 0)
            .ToList();

        foreach (var elKvp in variantedElementsPerFrameworkVariant)
        {
            if (_extractors.TryGetValue(elKvp.Key, out var extractor))
            {
                var variantedElements = elKvp.Value
                    .Concat(elementsWithNoFrameworkVariant)
                    .ToArray();
                // A group with an extractor but no matching configuration entry is skipped.
                var matchData = config.MatchData.FirstOrDefault(data => (int)data.Variant == elKvp.Key);
                if(matchData == null)
                    continue;
                await extractor.UpdateElementsAsync(cache, variantedElements, matchData, token);
            }
        }
    }

    public DOMExtractorFrameworkFeatures GetFeatures()
    {
        return DOMExtractorFrameworkFeatures.Controls
               | DOMExtractorFrameworkFeatures.Anchors
               | DOMExtractorFrameworkFeatures.Tables;
    }

    public async Task ExtractTablesAsync(DOMCache cache, bool isSource, CancellationToken token)
    {
        var config = await GetConfigurationFromServerAsync(token);
        if(config == null)
            return;

        // Unlike UpdateElementsAsync, variant-0 elements are not added here, so each extractor
        // sees only the elements of its own variant.
        var variantedElementsPerFrameworkVariant = cache.Elements
            .Where(data => data.Node != null)
            .GroupBy(data => data.FrameworkVariant)
            .ToDictionary(group => group.Key, group => group.ToArray());
        
        foreach (var elKvp in variantedElementsPerFrameworkVariant)
        {
            if (_extractors.TryGetValue(elKvp.Key, out var extractor))
            {
                var matchData = config.MatchData.FirstOrDefault(data => (int)data.Variant == elKvp.Key);
                if(matchData == null)
                    continue;
                await extractor.ExtractTablesAsync(cache, elKvp.Value, isSource, matchData, token);
            }
        }
    }

    /// <summary>
    /// The configuration is requested again on each call to UpdateElementsAsync or
    /// ExtractTablesAsync.
    /// </summary>
    private Task<SapConfiguration> GetConfigurationFromServerAsync(CancellationToken token)
    {
        return _serverConfigurationService.GetAsync<SapConfiguration>(ServerConfigurationKey.SAPConfig, token);
    }

}
