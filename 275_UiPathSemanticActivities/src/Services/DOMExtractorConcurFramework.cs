/*
 * Tags page elements using class-matching rules fetched from server configuration.
 * UpdateElementsAsync loads the ConcurConfig, then walks every cached element, splits its class
 * attribute on spaces and looks for a rule whose class list shares a class with it. A hit copies
 * the rule's element and date-time types onto the element, fills a blank aria label from a child,
 * and marks the type as framework-sourced.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services;

internal class DOMExtractorConcurFramework : IDOMExtractorFramework
{
    private readonly IServerConfigurationService _serverConfigurationService;

    public DOMExtractorConcurFramework(IServerConfigurationService serverConfigurationService)
    {
        _serverConfigurationService = serverConfigurationService;
    }

    public DOMExtractorFrameworkFeatures GetFeatures() => DOMExtractorFrameworkFeatures.Controls;

    public async Task UpdateElementsAsync(DOMCache cache, CancellationToken token)
    {
        var configuration = await _serverConfigurationService.GetAsync<ConcurConfig>(ServerConfigurationKey.ConcurConfig, token);

        // With no configuration or an empty rule list, nothing in the cache is touched.
        if (configuration?.MatchData == null || !configuration.MatchData.Any())
        {
            return;
        }

        cache.Elements.ForEach(el =>
        {
            var elementClasses = el.Class?.Split(' ');

            if (elementClasses.IsNullOrEmpty())
            {
                return;
            }

            // Rules are tried in configuration order and the first one sharing any class wins,
            // compared case-insensitively; for example, class "x Foo" matches a rule listing
            // "foo".
            var match = configuration.MatchData.FirstOrDefault(m => m.Classes.Any(cls => elementClasses.Contains(cls, System.StringComparison.OrdinalIgnoreCase)));

            if (match != null)
            {
                UpdateElement(cache, el, match);
            }
        });
    }

    public Task ExtractTablesAsync(DOMCache cache, bool isSource, CancellationToken token)
    {
        throw new NotSupportedException();
    }

    private static void UpdateElement(DOMCache cache, WebElementData el, ConcurMatchData match)
    {
        el.ElementType = match.ElementType;
        el.DateTimeType = match.DateTimeType;
        UpdateAriaLabel(cache, el);
        el.ElementTypeSource = ElementTypeSource.Framework;
    }

    private static void UpdateAriaLabel(DOMCache cache, WebElementData el)
    {
        // An existing non-blank label is kept; only blank ones are replaced, using the AriaLabel
        // of the child that SingleOrDefaultSafe picks from those whose AriaLabel is non-null.
        if (!string.IsNullOrWhiteSpace(el.AriaLabel))
        {
            return;
        }

        var labelDataContainer = cache.GetChildren(el, f => f.AriaLabel != null).SingleOrDefaultSafe();

        if (labelDataContainer != null)
        {
            el.AriaLabel = labelDataContainer.AriaLabel;
        }
    }
}
