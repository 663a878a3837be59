/*
 * Retypes cached web elements using match data held in the server configuration, keyed by
 * automation id. The handler reports only the Controls feature, and its table extraction throws.
 * UpdateElementsAsync loads the configuration once per call and returns early on cancellation or
 * when there are no match entries. It then walks the cached elements. Each element with a matching
 * entry gets its element type, date/time type and component copied from that entry, plus a select
 * type when one is set, and is marked as framework-sourced.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;

namespace UiPath.Semantic.Activities.Services;

internal class DOMExtractorWorkdayFramework : IDOMExtractorFramework
{
    private readonly IServerConfigurationService _serverConfigurationService;

    public DOMExtractorWorkdayFramework(IServerConfigurationService serverConfigurationService)
    {
        _serverConfigurationService = serverConfigurationService;
    }

    public DOMExtractorFrameworkFeatures GetFeatures()
    {
        return DOMExtractorFrameworkFeatures.Controls;
    }

    /// <summary>
    /// Tables are not among this framework's features, so callers must not ask it for them.
    /// </summary>
    public Task ExtractTablesAsync(DOMCache cache, bool isSource, CancellationToken token)
    {
        throw new NotSupportedException();
    }

    public async Task UpdateElementsAsync(DOMCache cache, CancellationToken token)
    {
        var config = await _serverConfigurationService.GetAsync<WorkdayConfig>(ServerConfigurationKey.WorkdayConfig, token);
        // The check runs right after the await, so a cancelled fetch leaves every element
        // untouched.
        if (token.IsCancellationRequested)
        {
            return;
        }

        if (config?.MatchData is null || !config.MatchData.Any())
        {
            return;
        }

        foreach (var el in cache.Elements)
        {
            // Cancelling mid-loop keeps the updates already made to earlier elements and skips the
            // rest.
            if (token.IsCancellationRequested)
            {
                return;
            }

            if (!TryUpdateElement(el, config))
            {
                continue;
            }

            // Only matched elements get the Framework source; unmatched ones keep their existing
            // source.
            el.ElementTypeSource = ElementTypeSource.Framework;
        }

    }
    
    private static bool TryUpdateElement(WebElementData el, WorkdayConfig configuration)
    {
        // When several entries share an automation id, the first one wins.
        var workdayData = configuration.MatchData.FirstOrDefault(m => m.AutomationId == el.AutomationId);
        if (workdayData == null)
        {
            return false;
        }

        // These fields are overwritten with the entry's values even when those are defaults.
        el.ElementType = workdayData.ElementType;
        el.DateTimeType = workdayData.DateTimeType;
        el.DateTimeComponentType = workdayData.DateTimeComponentType;
        
        // With no select type, any existing FrameworkInfo on the element is left as it is.
        if (workdayData.SelectType != WorkdaySelectType.None)
        {
            el.FrameworkInfo = new WorkdayFrameworkInfo { SelectType = workdayData.SelectType };
        }

        return true;
    }
}
