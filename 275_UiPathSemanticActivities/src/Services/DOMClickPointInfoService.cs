using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// Computes, for each drop-down or lookup field, the offset from the field's center to its inner
/// arrow button, in image pixels rather than driver points.
/// </summary>
internal class DOMClickPointInfoService : IDOMClickPointInfoService
{
    private readonly IDriverService _driverService;
    private readonly ITaggedLogger _logger;

    public DOMClickPointInfoService(IDriverService driverService, ITaggedLoggerFactory loggerFactory)
    {
        _driverService = driverService;
        _logger = loggerFactory.Create<DOMClickPointInfoService>();
    }

    public async Task FillClickPointsAsync(DOMCache cache)
    {
        // Zero marks the scale factor as not yet read; it is fetched once from the driver for the
        // first field that gets a click point and reused for the rest.
        float scaleFactor = 0f;

        var dropDownsAndLookups = cache.Elements
            .Where(e => (e.ElementType == UIElementType.DropDown || e.ElementType == UIElementType.Lookup) && e.ClickPointInfo == null);

        foreach (
            var potentialCandidate in dropDownsAndLookups)
        {
            var input = potentialCandidate;
            var inputWithInnerButtonCandidate = input;
            // Climbs while the parent holds no other input, so the container ends up being the
            // widest ancestor that still belongs to this field alone.
            while(cache.TryGetParent(inputWithInnerButtonCandidate, out var parent))
            {
                if (cache.GetChildren(parent, e => e != input && e.IsInputElement()).Any())
                {
                    break;
                }
                inputWithInnerButtonCandidate = parent;
            }

            // If even the direct parent holds another input, the search widens to the parent
            // anyway, so a button placed beside the input as a sibling is still found.
            if (inputWithInnerButtonCandidate == input && cache.TryGetParent(inputWithInnerButtonCandidate, out var grandparent))
            {
                inputWithInnerButtonCandidate = grandparent;
            }

            // Input could be only child in an array of inputs- for inner button detection we need to analyze sibling inputs.
            // For example: Search Field and Apply button. To be able to find the button then we take Search field's grandparent
            // and search for an icon which area is fully contained in it.
            var innerButton = cache.GetChildren(inputWithInnerButtonCandidate, e => e.ElementType == UIElementType.Icon && input.AbsoluteRegion.Contains(e.AbsoluteRegion)).SingleOrDefaultSafe();

            // Container whose bounds are approximately equal to rightmost element bounds is wrongly classified as Lookup,
            // normalize it to DropDown if we found inner button.
            if (input.ElementType == UIElementType.Lookup && innerButton != null)
            {
                input.ElementType = UIElementType.DropDown;
                _logger.Info?.Write($"Input with ElementExtractionId={input.ElementExtractionId} promoted to DropDown");
            }

            // For this type of drop-down we know how to find the inner button, so we're doing it for all scenarios.
            if (innerButton == null && input.ElementTypeSource.IsDOMBased())
            {
                // Of several matching buttons, the one with the largest area is taken.
                innerButton = cache.GetChildren(
                    inputWithInnerButtonCandidate,
                    e => IsInnerButton(e, input))
                    .OrderByDescending(e => e.AbsoluteRegion.Area())
                    .FirstOrDefault();

                if (innerButton != null)
                {
                    _logger.Info?.Write($"InnerButton ElementExtractionId={innerButton.ElementExtractionId} FOUND for input with ElementExtractionId={input.ElementExtractionId} ");
                }
            }

            // Fields with no button keep a null ClickPointInfo and are left as they are.
            if (innerButton is null)
            {
                continue;
            }

            var driverAreaCenter = input.AbsoluteRegion.Center();
            var arrowAreaCenter = innerButton.AbsoluteRegion.Center();

            // We could take offsets in absolute driver points, however some driver take scaling into account sometimes
            // and some do not. Thus we normalize by scale factor and calculate offsets in CV/ScreenScrapeImage. This will
            // help us to emit correct and consistent offsets.
            if (scaleFactor == 0f)
            {
                scaleFactor = (float)await _driverService.GetAttributeAsync(input.Node, UiNodeAttribute.ScaleFactor.AttributeName, false, TimeoutToken.None);
            }

            // Worked example: centers 40 points apart horizontally with a scale factor of 2 give
            // ArrowOffsetX 20; Math.Round uses banker's rounding, so 2.5 becomes 2.
            input.ClickPointInfo = new ClickPointInfo
            {
                ArrowOffsetX = (int)Math.Round((arrowAreaCenter.X - driverAreaCenter.X) / scaleFactor),
                ArrowOffsetY = (int)Math.Round((arrowAreaCenter.Y - driverAreaCenter.Y) / scaleFactor)
            };
        }
    }

    /// <summary>
    /// A candidate qualifies only if it is a button, lies fully inside the input, is narrower than
    /// half the input and ends within 10 pixels of the input's right edge.
    /// </summary>
    private static bool IsInnerButton(WebElementData candidate, WebElementData input)
    {
        if (!IsButton(candidate))
        {
            return false;
        }

        var inputArea = input.AbsoluteRegion;
        var candidateArea = candidate.AbsoluteRegion;

        if (!inputArea.Contains(candidateArea))
        {
            return false;
        }

        // Candidate is considered as Inner button of a Dropdown in case candidate width is less than half of input width
        if (inputArea.Width <= candidateArea.Width * 2)
        {
            return false;
        }

        // Candidate(Arrow) right border is either aligned as input right border or deviation is no more than 10px
        if (inputArea.Right - 10 > candidateArea.Right)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Accepts real buttons, or Unknown and RawText elements that are visible, non-empty and whose
    /// class is exactly "lookupButton", ignoring case.
    /// </summary>
    private static bool IsButton(WebElementData candidate)
    {
        if (candidate.ElementType == UIElementType.Button)
        {
            return true;
        }

        if (candidate.ElementType is not (UIElementType.Unknown or UIElementType.RawText))
        {
            return false;
        }

        // Exclude elements with empty dimensions or hidden ones - they don't provide reliable information about the actual button
        if (candidate.IsEmptySize ||
            candidate.IsHidden ||
            string.IsNullOrWhiteSpace(candidate.Class))
        {
            return false;
        }

        if (!candidate.Class.Equals("lookupButton", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return true;
    }
}
