/*
 * Shared SAP element typing reads one raw type attribute per element, turns elements with label
 * types into labels, maps raw types to element types through configuration, and hides configured
 * field types. UpdateElementsAsync fixes the order: the type map is built first and stored in
 * ElementTypes, replacing the previous call's map. Labels, type mapping and hiding all read that
 * map. Subclasses can override the PostProcessElementUpdate hook, the label target lookup and
 * table extraction, which does nothing here.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Frameworks.SAP.Contracts;
using UiPath.Semantic.Activities.Frameworks.SAP.Models;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Extensions;
using UiPath.Semantic.Activities.Extensions;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.Concurrent;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Services;

internal abstract class SAPBaseExtractor : ISAPExtractor
{
    protected SAPBaseExtractor(IDriverService driverService, ITaggedLoggerFactory loggerFactory)
    {
        Logger = loggerFactory.Create<SAPBaseExtractor>();
        DriverService = driverService;
    }

    protected ITaggedLogger Logger { get; }
    
    protected Dictionary<string, string>? ElementTypes { get; private set; }

    protected IDriverService DriverService { get; }

    public virtual async Task UpdateElementsAsync(DOMCache cache, WebElementData[] elements, SapMatchData matchData, CancellationToken token)
    {
        if(matchData == null)
            return;

        // Because of the null-conditional call, the joined id list is built only when verbose
        // logging is enabled. It starts with a comma, so ids a and b give ", a, b".
        Logger.Verbose?.Write("ELEMENTS: " + elements.Aggregate("", (s, data) => s + ", " + data.ElementExtractionId));
        ElementTypes = await ExtractElementTypes(elements, matchData);
        await InitializeLabels(cache, matchData, ElementTypes);

        elements.ForEach(el =>
        {
            if (TryUpdateElement(el, matchData, ElementTypes))
                el.ElementTypeSource = ElementTypeSource.Framework;
        });
        await PostProcessElementUpdate(cache, elements, token);

        ClearInvalidFields(cache, elements, ElementTypes, matchData);
    }

    public virtual Task ExtractTablesAsync(DOMCache cache, WebElementData[] elKvpValue, bool isSource, SapMatchData matchData,
        CancellationToken token)
    {
        return Task.CompletedTask;
    }

    protected virtual Task PostProcessElementUpdate(DOMCache cache, WebElementData[] elements, CancellationToken token)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// By default a label keeps the For value it already has; subclasses can compute the labelled
    /// node instead.
    /// </summary>
    protected virtual string? GetTargetNodeForLabel(DOMCache cache, WebElementData? element, IReadOnlyDictionary<string, string?>? readOnlyDictionary)
    {
        return element?.For;
    }

    /// <summary>
    /// Returns true only when the element's raw type is non-blank and listed in the Values of some
    /// matching attribute, and the first such attribute wins. A non-blank raw type is recorded in
    /// FrameworkInfo even when nothing matches, and a null MatchingAttributes list gives false.
    /// </summary>
    protected bool TryUpdateElement(WebElementData el, SapMatchData matchData, IReadOnlyDictionary<string, string?>? elementTypes)
    {

        var attributeValue = elementTypes.GetValueOrDefault(el.ElementExtractionId);
        if (string.IsNullOrWhiteSpace(attributeValue))
            return false;

        var frameworkInfo = new SAPFrameworkInfo()
        {
            RawElementType = attributeValue,
        };
        el.FrameworkInfo = frameworkInfo;

        var matching = matchData.MatchingAttributes?.FirstOrDefault(m => m.Values.Contains(attributeValue));
        if (matching == null)
            return false;

        frameworkInfo.Matching = matching;
        el.ElementType = matching.ElementType;
        el.DateTimeComponentType = matching.DateTimeComponentType;
        el.DateTimeType = matching.DateTimeType;

        return true;
    }

    private async Task<Dictionary<string, string?>> ExtractElementTypes(WebElementData[] elements, SapMatchData matchData)
    {
        Logger.Debug?.Write("Collect SAP Attributes");
        var elementTypes = new Dictionary<string, string?>();

        // A blank type attribute name yields an empty map, after which no element is typed,
        // labelled or hidden.
        var typeAttributeName = matchData.TypeAttributeName!;
        if (string.IsNullOrWhiteSpace(typeAttributeName))
            return elementTypes;

        // Nodes are dereferenced without a check, so callers must pass only elements that have a
        // node. All values come back from one driver call, keyed by node.
        var attributes = await DriverService.GetAttributeAsync<string>(
            elements.Select(e => e.Node!), UiNodeAttribute.From(typeAttributeName));
        elements.ForEach(e =>
        {
            if (attributes.TryGetValue(e.Node!, out var raw))
            {
                // An element whose node got no value is left out of the map. Add throws if two
                // elements share an ElementExtractionId.
                elementTypes.Add(e.ElementExtractionId, raw);
            }
        });

        return elementTypes;
    }

    private async Task InitializeLabels(DOMCache cache, SapMatchData data, IReadOnlyDictionary<string, string?>? elementTypes)
    {
        // Label candidates are ids whose raw type is in LabelAttributeValues. They are resolved
        // through the cache's id index and kept only if they have a node.
        var labelElements = elementTypes
            ?.Where(kvp => data.LabelAttributeValues!.Contains(kvp.Value)).Select(kvp => kvp.Key)
            .Select(id => cache.ElementsByExtractionId[id])
            .Where(elData => elData?.Node != null)
            .ToList();
        if (labelElements == null || !labelElements.Any())
            return;

        // Visible inner text for all labels is fetched in one call. A label whose node got no text
        // keeps its current InnerText.
        var labelTexts = await DriverService.GetAttributeAsync<string>(labelElements.Select(f => f.Node!), UiNodeAttribute.HtmlVisibleInnerText);

        foreach (var element in labelElements)
        {
            element.Tag = "LABEL";
            element.For = GetTargetNodeForLabel(cache, element, elementTypes);
            if (labelTexts.TryGetValue(element.Node!, out var text))
            {
                element.InnerText = text;
            }
        }
    }

    private void ClearInvalidFields(DOMCache cache, WebElementData[] elements, Dictionary<string, string?>? elementTypes, SapMatchData sapMatchData)
    {
        // A null HideFieldTypes hides nothing. An element whose raw type is listed is ignored
        // together with the children the cache returns for it.
        var hideFieldTypes = sapMatchData.HideFieldTypes ?? Array.Empty<string>();
        foreach (var element in elements)
        {
            if (elementTypes.TryGetValue(element.ElementExtractionId, out var type) && hideFieldTypes.Contains(type))
            {
                element.Ignore();
                cache.GetChildren(element)
                    ?.ForEach(child => child.Ignore());
            }
        }
    }

}
