/*
 * Picks which dropdown option to select and turns it into a UI node the caller can act on.
 * ExecuteAsync removes duplicate option texts and asks the text matching service for the option to
 * select given the source element's value. It then resolves that option in one of two ways. On the
 * web path it searches by a per-run item id attribute. On the vision path it clones a fresh node
 * clipped to the option word's on-screen area. The node is stored in DropdownData.ItemNode, and
 * the return value says whether one was found.
 */
using System.Drawing;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Execution.Strategies;

[ExecutionStrategy("GetItemToSelectStrategy.V1")]
internal class GetItemToSelectStrategy : IStrategy
{
    private readonly ITextItemMatchingService _textMatchingService;
    private readonly IDriverAsyncService _driverAsyncService;
    private readonly IDriverService _driverService;

    public GetItemToSelectStrategy(IDriverAsyncService driverAsyncService, IDriverService driverService, ITextItemMatchingService textMatchingService)
    {
        _driverAsyncService = driverAsyncService;
        _driverService = driverService;
        _textMatchingService = textMatchingService;
    }

    /// <summary>
    /// Returns false and leaves ItemNode untouched when there are no items, when nothing matches or
    /// when neither detection mode applies; the web and vision branches overwrite ItemNode,
    /// possibly with null.
    /// </summary>
    public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
    {
        if (context.DropdownData.Items is null || !context.DropdownData.Items.Any())
        {
            return false;
        }

        // Duplicates are removed only for matching; later index lookups use the original Items
        // array, where Array.IndexOf yields the first occurrence of the text.
        var distinctItems = context.DropdownData.Items.Distinct().ToArray();

        var itemToSelect = await _textMatchingService.TryGetItemToSelectAsync(distinctItems, context.Matching.SourceElement.Value, token);

        if (string.IsNullOrWhiteSpace(itemToSelect))
        {
            return false;
        }

        if (IsWebDetection(context))
        {
            // The search is scoped to the target node's frame parent when one is returned,
            // otherwise to the whole target app.
            var parentNode = _driverService.GetFrameParent(context.TargetNode) ?? context.TargetApp;

            context.DropdownData.ItemNode = await TryGetWebNodeToSelectAsync(context.DropdownData.RunId, context.DropdownData.Items, itemToSelect, parentNode, token);

            return context.DropdownData.ItemNode != null;
        }

        if (IsVisionDetect(context))
        {
            context.DropdownData.ItemNode = TryGetVisionNodeToSelect(context, itemToSelect);

            return context.DropdownData.ItemNode != null;
        }

        return false;
    }

    private async Task<IUiNodeX?> TryGetWebNodeToSelectAsync(string id, string[] items, string item, IUiNodeX parentNode, CancellationToken token)
    {
        if (string.IsNullOrWhiteSpace(item))
        {
            return null;
        }

        var index = Array.IndexOf(items, item);

        if (index == -1)
        {
            return null;
        }

        // Run id "r1" and index 2 give "r1:2", which must equal the data-uipath-semantic-item-id
        // attribute of the rendered option element.
        var itemId = $"{id}:{index}";

        var selector = new PartialSelectorData
        {
            FindAll = false,
            Selector = "<webctrl data-uipath-semantic-item-id='" + itemId + "' />"
        };

        // Only one selector is passed with FindAll false, so the helper below reads just the first
        // entry of the result dictionary and the first node of it is returned.
        var searchResult = await _driverAsyncService.MultiFindAsync(parentNode, new ISelectorData[] { selector }, NWaitForReady.Complete, default(NElementVisibility), 0, token);

        var nodeMatches = GetUiNodeXFromSearchResult(searchResult);

        if (nodeMatches is null || !nodeMatches.Any())
        {
            return null;
        }

        return nodeMatches.First();
    }

    private IUiNodeX? TryGetVisionNodeToSelect(IExecutionContext context, string item)
    {
        var index = Array.IndexOf(context.DropdownData.Items, item);

        // WordsInfo is indexed in step with Items, so the word at the option's position describes
        // that option.
        var wordInfoArea = context.DropdownData.WordsInfo[index].Area;

        // wordInfoArea is a copy of the Rectangle struct, so shifting it leaves WordsInfo
        // unchanged; a word at (10, 20) inside an options area at (300, 400) becomes (310, 420) on
        // screen.
        wordInfoArea.Offset(context.DropdownData.OptionsAreaOnScreen.Location);

        return GetUiNodeX(_driverService.GetNewNode(), wordInfoArea);
    }

    /// <summary>
    /// Returns a clone restricted to the clipping region so later actions target that rectangle, or
    /// null when cloning yields nothing.
    /// </summary>
    private IUiNodeX? GetUiNodeX(IUiNodeX targetApp, Rectangle clippingRegion)
    {
        var clonedApp = _driverService.Clone(targetApp);

        if (clonedApp is null)
        {
            return null;
        }

        _driverService.SetClippingRegion(clonedApp, clippingRegion);

        return clonedApp;
    }

    private static bool IsWebDetection(IExecutionContext context)
    {
        return context.IsBrowser &&
               context.DropdownData.ExecutionType == DropdownExecutionType.WebBased &&
               !string.IsNullOrWhiteSpace(context.DropdownData.RunId);
    }

    private static bool IsVisionDetect(IExecutionContext context)
    {
        return context.DropdownData.ExecutionType == DropdownExecutionType.VisionBased &&
               context.DropdownData.WordsInfo != null &&
               context.DropdownData.WordsInfo.Any();
    }

    /// <summary>
    /// Returns null for a missing dictionary, a missing first entry or an empty match list,
    /// otherwise the nodes of the first entry's matches.
    /// </summary>
    private static IUiNodeX[]? GetUiNodeXFromSearchResult(IDictionary<ISelectorData, UiNodeMatchesResponse>? result)
    {
        if (result is null)
        {
            return null;
        }

        var firstResult = result.Values.FirstOrDefault();

        if (firstResult is null)
        {
            return null;
        }

        var matches = firstResult.Matches;

        if (matches.IsNullOrEmpty())
        {
            return null;
        }

        return matches.Select(f => f.NodeX).ToArray();
    }
}
