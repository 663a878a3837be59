/*
 * Builds the analysis result for one web page or frame. A script run in the page collects element
 * data into a session cache, and a multi-find fetches the matching driver nodes. A fixed sequence
 * of passes then enriches that shared cache with regions, types, tables, anchors, date-time data
 * and click points. Kept elements become DOMRawUiNodeElement objects, receive ids and parent ids,
 * and are returned. Each relevant iframe is analysed the same way, with ids continuing after the
 * current highest, and its result is merged in.
 */
using System.Diagnostics;
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Services;

internal partial class DOMExtractorService : IDOMExtractorService
{
    /// <summary>
    /// Fills missing text once every element is built; it is only ever called after the index of
    /// non-container elements is complete.
    /// </summary>
    private readonly Func<DOMRawUiNodeElement, Dictionary<WebElementData, DOMRawUiNodeElement>, string> _retrieveElementOnIndexProcessor = GetTextOfRelatedElement;

    /// <summary>
    /// The text of the element's related element, looked up in the index of built elements: the
    /// wrapper that represents it first, else the input that contains it; null when neither has
    /// text.
    /// </summary>
    private static string GetTextOfRelatedElement(DOMRawUiNodeElement element, Dictionary<WebElementData, DOMRawUiNodeElement> elementsByWebElement)
    {
        // The representing wrapper is checked before the containing input, so it wins when both
        // have text. A null DOMElement yields two nulls, which are skipped.
        foreach (var related in new[] { element.DOMElement?.IsRepresentedBy, element.DOMElement?.ContainedByInputElement })
        {
            // The index holds only non-container elements, so a related container never supplies
            // text here.
            if (related is not null && elementsByWebElement.TryGetValue(related, out var relatedElement) && relatedElement.Text is not null)
            {
                return relatedElement.Text;
            }
        }

        return null;
    }

    private async Task<AnalysisResponse> GetElementsFromTopLayerAsync(IUiNodeX rootNode, AnalysisRequest request,
        CancellationToken token)
    {
        // One stopwatch is restarted after each step, so every progress message reports only that
        // step's duration.
        Stopwatch sw = Stopwatch.StartNew();
        _logger.Info?.Write("Collecting html elements …");
        string cacheId = request.SessionId;

        // The session id is passed as the cache id; the driver selector below finds nodes by an
        // attribute value starting with this id.
        var jsWebData = await _jsRunner.SemanticExtractDataAsync(rootNode,request.FrameworkType, request.RootElementId, cacheId,
            request.IsInIFrame, TextElementMaxLength, request.WebAttributes);
        var elementsData = jsWebData.Elements;

        request.ProgressAction($"Collecting html elements: {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        // Joins every extraction id into one string; the result starts with ", " because the seed
        // is empty.
        _logger.Verbose?.Write(
            $"GOT ELEMENTS FROM WEB: {elementsData.Aggregate("", (s, data) => s + ", {" + data.ElementExtractionId + "}")}");

        // Fails before any driver call when the script reports nothing.
        if (elementsData.Length == 0)
        {
            throw DOMNoElementsDetectedException.JsScript(
                $"JSScript ::: No elements detected");
        }

        var cache = new DOMCache
        {
            Elements = elementsData,
            SessionId = cacheId
        };

        _logger.Info?.Write("Collecting driver elements …");
        var partialSelectorData = new PartialSelectorData
        {
            Selector = $"<webctrl {UiNodeAttribute.DomExtractor}='{cacheId}*' />",
            FindAll = true
        };
        var driverAsyncResults = await _driverAsyncService.MultiFindAsync(rootNode, new[] { partialSelectorData });
        var foundElements = new List<IUiNodeX>();

        // If the result has no entry for this selector, the list stays empty.
        if (driverAsyncResults.TryGetValue(partialSelectorData, out var matches))
        {
            foundElements = matches.Matches.Select(e => e.NodeX).ToList();
        }

        // The root node is appended when any element is flagged as root, so it is present even if
        // the multi-find returned nothing.
        if (elementsData.Any(f => f.IsRoot))
        {
            foundElements.Add(rootNode);
        }

        // Throws only when the multi-find and the root check both produced no node.
        if (foundElements.Count == 0)
        {
            throw DOMNoElementsDetectedException.MultiFind($"MultiFind ::: No elements detected");
        }

        request.ProgressAction($"GetDescendantsAsync: {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        await FillAbsoluteRegionAsync(cache, foundElements);

        request.ProgressAction($"FillAbsoluteRegionAsync {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        FillAbsolutePositionForTextNodes(cache);

        request.ProgressAction($"FillAbsolutePositionForTextNodes {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        FillElementTypeByDOM(cache, request);

        request.ProgressAction($"FillElementTypeByDOM {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        await FillElementByFramework(cache, request.FrameworkHandler, token);
        
        request.ProgressAction($"FillElementTypeByFramework {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        FillInputElementFromHiddenElement(cache, request);
        
        request.ProgressAction($"FillInputElementFromHiddenElement {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        // The CV task is awaited only here, so it can run alongside the earlier steps;
        // FillElementTypeByCV reads this data next.
        cache.CVData = await request.CVTask;
        
        request.ProgressAction($"Wait for CV detection {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        FillElementTypeByCV(cache, request);

        request.ProgressAction($"FillElementTypeByCV {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        // Recovery definitions are added before CollectTablesAsync and
        // FillElementTypeByElementDefinition run.
        if (request.RecoveryCache?.ElementDefinitions != null)
        {
            request.RecoveryCache.ElementDefinitions.ForEach(definition => cache.AddElementDefinition(definition));
            request.ProgressAction($"RecoveryCache.AddElementDefinition {sw.ElapsedMilliseconds}ms");
            sw.Restart();
        }

        await CollectTablesAsync(request, cache, token);
        
        request.ProgressAction($"CollectTablesAsync {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        FillElementTypeByElementDefinition(cache, request);

        request.ProgressAction($"FillElementTypeByElementDefinition {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        if (request.EnableAutoAnchors)
        {
            FillAutoAnchors(cache);

            request.ProgressAction($"FillAutoAnchors {sw.ElapsedMilliseconds}ms");
            sw.Restart();
        }
        
        await MergeTextElementsAsync(cache, request);

        request.ProgressAction($"MergeTextElementsAsync {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        // Iframes are gathered before CleanElements and the build loop; the loop skips them, so
        // this list is their only route into the result. Ad iframes are excluded.
        var relevantIFrames = new List<IUiNodeX>();

        foreach (var wecd in cache.Elements)
        {
            if (wecd.IsIFrameByTag() && wecd.Node != null && !IsAdsElement(request, wecd))
            {
                relevantIFrames.Add(wecd.Node);
            }
        }
        
        FillDateTimeType(cache);

        request.ProgressAction($"FillDateTimeType {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        await _domClickPointInfoService.FillClickPointsAsync(cache);

        request.ProgressAction($"FillClickPointsAsync {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        CleanElements(cache);

        request.ProgressAction($"CleanElements {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        EnrichElementsFromChildren(cache);

        request.ProgressAction($"EnrichElementsFromChildren {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        FillRelevantContainers(cache, request);

        request.ProgressAction($"FillRelevantContainers {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        if (request.EnableAutoAnchors)
        {
            FillAutoAnchorsForGroups(cache);

            request.ProgressAction($"FillAutoAnchorsForGroups {sw.ElapsedMilliseconds}ms");
            sw.Restart();
        }

        List<DOMRawUiNodeElement> elements = new List<DOMRawUiNodeElement>();
        List<DOMRawUiNodeElement> semanticElements = new List<DOMRawUiNodeElement>();
        var domRawUiNodeElementsDictionary = new Dictionary<WebElementData, DOMRawUiNodeElement>();

        // Smallest area first, so a 10x10 button is built before the 100x50 container around it;
        // both output lists keep this order.
        foreach (var wecd in cache.Elements.OrderBy(e => e.AbsoluteRegion.Area()))
        {
            try
            {
                if (wecd.IsIFrameByTag())
                {
                    continue;
                }

                // An element is kept when it is relevant, a valid text element, or a container;
                // failing all three drops it.
                if (!IsRelevantElement(wecd, request)
                    && !wecd.IsValidTextElement()
                    && wecd.ElementType != UIElementType.Container)
                {
                    continue;
                }

                var asd = new DOMRawUiNodeElement
                {
                    Node = wecd.Node,
                    Area = wecd.AbsoluteRegion,
                    Text = GetText(wecd),
                    ElementType = wecd.ElementType,
                    ElementTypeSource = wecd.ElementTypeSource,
                    DOMElement = wecd,
                    FrameworkType = request.FrameworkType,
                    FrameworkInfo = wecd.FrameworkInfo,
                    ExecutionPriority = wecd.ExecutionPriority,
                    WebContextData = jsWebData.WebContext,
                    TextAnchor = wecd.Placeholder,
                    ClickPointInfo = wecd.ClickPointInfo
                };

                // Date-time info is created only when a date-time type was detected.
                if (wecd.DateTimeType != DateTimeType.None)
                {
                    asd.DateTimeInfo = new DateTimeInfo(wecd.DateTimeType, wecd.DateTimeComponentType,
                        _domDateTimeService.GetDateFormat(wecd, asd.WebContextData), wecd.MaxDate, wecd.MinDate);
                }

                FillAttributes(asd, wecd, request.WebAttributes);
                // Containers go to a separate list and are kept out of the index, so they can
                // never be text sources for other elements.
                if (wecd.ElementType != UIElementType.Container)
                {
                    elements.Add(asd);
                    domRawUiNodeElementsDictionary[wecd] = asd;
                }
                else // this is one of our semantic elements
                {
                    semanticElements.Add(asd);
                }
            }
            catch (Exception ex)
            {
                // The exception is traced and rethrown, so one failing element aborts the whole
                // analysis.
                ex.Trace();
                throw;
            }
        }

        // Non-containers come first and containers after, each group still in ascending area
        // order.
        List<DOMRawUiNodeElement> allElements = elements.Concat(semanticElements).ToList();
        
        allElements.ForEach(e =>
        {
            // Runs only after the index is complete; existing text is never overwritten, and the
            // fallback can still leave it null.
            e.Text = e.Text ?? _retrieveElementOnIndexProcessor(e, domRawUiNodeElementsDictionary);
        });

        request.ProgressAction($"Create DOMRawUiNodeElements {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        // Ids are assigned with the request's root id as the base; the iframe loop below relies on
        // these ids.
        FillIdAndParentId(cache, allElements, request.RootElementId);
        
        request.ProgressAction($"FillIdAndParentId {sw.ElapsedMilliseconds}ms");
        sw.Restart();
        var final = new AnalysisResponse()
            { Elements = allElements.ToArray(), ElementDefinitions = cache.ElementDefinitions?.ToArray() };
        final.CVData = cache.CVData;

        foreach (var iframe in relevantIFrames)
        {
            try
            {
                // Takes the highest id so far, or RootElementId - 1 when there are no elements.
                // With ids up to 57, the iframe starts at 58; with no elements and root 10, it
                // starts at 10.
                var maxId = final.Elements.MaxOrDefault(e => e.Id, request.RootElementId - 1);
                var element = await _driverAsyncService.FindFirstDescendantAsync(iframe, "<webctrl tag='html' />");
                // The with-expression copies the request and changes only the start id and the
                // iframe flag; session, CV task and the other settings are reused.
                var newRequest = request with { RootElementId = maxId + 1, IsInIFrame = true };
                // Recurses through the public entry point with the iframe's html element as the
                // new root.
                var analysisResponse =
                    await GetElementsAsync(element, newRequest, token);
                final = final.MergeWith(analysisResponse);
            }
            catch (Exception e)
            {
                e.Trace();
                _logger.Info?.Write($"No elements found for iFrame {await _driverAsyncService.GetSelectorSafeAsync(iframe)}");
            }
        }

        return final;
    }
}
