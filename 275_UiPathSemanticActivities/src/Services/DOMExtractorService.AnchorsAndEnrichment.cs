/*
 * Finds anchor candidates for extracted web elements, prunes and enriches the cached element set,
 * assigns numeric ids and parent links to extracted nodes, and decides whether a child's text may
 * merge into its parent. Everything works against a shared DOMCache, which holds the element list,
 * lookups by id, for-attribute and parent extraction id, and the label-tag elements. The
 * IsUsedAsAnchor flag links the steps: EnrichFromElement sets it on an anchor it adopts, and both
 * the positional label search and CanMergeText then skip that element. CleanElements replaces
 * cache.Elements, so any step that reads the list afterwards sees only the kept elements.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Core;
using UiPath.Orchestrator.Client.Models;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Anchor2;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using UIElementType = UiPath.UIAutomationNext.Enums.UIElementType;
using WebElementData = UiPath.Semantic.Activities.Services.Js.WebElementData;
using UiPath.Semantic.Activities.Services.Js;

namespace UiPath.Semantic.Activities.Services;

internal partial class DOMExtractorService : IDOMExtractorService
{
    #region Auto Anchors

    /// <summary>
    /// PRD: AnchorExtractor - AutoAnchor Selection Strategy
    /// Returns eligible auto anchors for the current element.
    /// </summary>
    private static IEnumerable<DOMAutoAnchor> GetAutoAnchors(WebElementData el, DOMCache cache)
    {
        // Reused as the out target of each dictionary lookup below, so its value belongs only to
        // the current strategy.
        List<WebElementData> anchorCandidates;

        if (!el.AriaLabelledBy.IsNullOrEmpty())
        {
            // Only the first id of a space-separated aria-labelledby list is used, e.g. "lbl1
            // lbl2" looks up "lbl1" alone.
            var ariaLabelledBy = (el.AriaLabelledBy.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
            if (!ariaLabelledBy.IsNullOrEmpty() && cache.ElementsByIdAttribute.TryGetValue(ariaLabelledBy,
                    out anchorCandidates))
            {
                // Several elements can share an id attribute, so the last one with valid text is
                // taken.
                var target = anchorCandidates.LastOrDefault(l => l.HasValidText());
                if (target != null)
                {
                    // Strategies are yielded in the order written here, so a caller that stops
                    // early gets the earlier kinds of anchor first.
                    yield return new DOMAutoAnchor
                        { Anchor = target, AnchorType = DOMAutoAnchorType.AriaLabelledBy };
                }
            }
        }

        if (!el.Id.IsNullOrEmpty()
            && cache.ElementsByForAttribute.TryGetValue(el.Id, out anchorCandidates))
        {
            // Candidates are the elements whose for attribute equals this element's id.
            var target = TryFindLabelWithValidText(el, anchorCandidates);
            if (target != null)
            {
                yield return new DOMAutoAnchor { Anchor = target, AnchorType = DOMAutoAnchorType.LabelFor };
            }
        }

        // For options, the label may be the element itself, in which case the anchor type becomes
        // OptionSelf instead of OptionLabelFor.
        if (el.ElementType is UIElementType.CheckBox or UIElementType.Radio
            && TryGetLabelForRadioOrCheckbox(el, cache, out var optionLabel))
        {
            // The resolved text is stored on the anchor, and an option label with only whitespace
            // yields no anchor.
            var text = GetText(optionLabel);
            if (!string.IsNullOrWhiteSpace(text))
                yield return new DOMAutoAnchor
                {
                    Anchor = optionLabel,
                    AnchorType = optionLabel == el ? DOMAutoAnchorType.OptionSelf : DOMAutoAnchorType.OptionLabelFor,
                    Text = text
                };
        }

        // A parent that is a label by tag is yielded directly; the sibling check below runs
        // whether or not that happens.
        if (cache.TryGetParent(el, out var elementParent))
        {
            // LabelForParent
            if (elementParent.IsLabelByTag())
            {
                yield return new DOMAutoAnchor
                    { Anchor = elementParent, AnchorType = DOMAutoAnchorType.LabelParent };
            }

            // Look for a label sibling
            {
                // A sibling label is offered only when SingleOrDefaultSafe returns a label child
                // and also returns an input child of the same parent, so the label maps to one
                // input.
                var siblingLabel = cache.GetChildren(elementParent, e => e.IsLabelByTag()).SingleOrDefaultSafe();
                if (siblingLabel != null)
                {
                    if (cache.GetChildren(elementParent, e => e.IsInputElement()).SingleOrDefaultSafe() != null)
                    {
                        yield return new DOMAutoAnchor
                            { Anchor = siblingLabel, AnchorType = DOMAutoAnchorType.Sibling };
                    }
                }
            }
        }

        // Label by position
        {
            // Falls back to geometry over every label-tag element in the cache.
            anchorCandidates = cache.LabelsByTag;
            if (anchorCandidates.Count > 0)
            {
                // Labels already claimed as an anchor by another element are excluded.
                var bestMatches = anchorCandidates.Where(l => !l.IsUsedAsAnchor)
                    .Select(l =>
                    {
                        var elementRelationData = el.AbsoluteRegion
                            .GetElementRelationData(l.AbsoluteRegion);
                        switch (el.ElementType)
                        {
                            // Text-like inputs accept labels aligned Left or Top, checkboxes and
                            // radios only Right, and any other element type gets no positional
                            // match.
                            case UIElementType.TextBox or UIElementType.ComboBox or UIElementType.Unknown:
                            {
                                if (elementRelationData.AlignmentType is RelationAlignmentType.Left
                                    or RelationAlignmentType.Top)
                                {
                                    return new Tuple<ElementRelationData, WebElementData>(
                                        elementRelationData, l);
                                }

                                break;
                            }
                            case UIElementType.CheckBox or UIElementType.Radio:
                            {
                                if (elementRelationData.AlignmentType == RelationAlignmentType.Right)
                                {
                                    return new Tuple<ElementRelationData, WebElementData>(
                                        elementRelationData, l);
                                }

                                break;
                            }
                        }

                        return null;
                    })
                    .Where(t => t != null)
                    .OrderBy(t => t.Item1.Distance)
                    .ToArray();
                if (bestMatches.Length > 0)
                {
                    // Among the candidates sorted by distance, the closest one that shares the
                    // element's parent extraction id wins; nearer labels in other containers are
                    // passed over.
                    var bestMatch = bestMatches.FirstOrDefault(c =>
                        c.Item2.ParentElementExtractionId == el.ParentElementExtractionId);

                    if (bestMatch is not null)
                    {
                        yield return new DOMAutoAnchor
                            { Anchor = bestMatch.Item2, AnchorType = DOMAutoAnchorType.LabelByPosition };
                    }
                }
            }
        }

        // The remaining anchors carry only text taken from the element's own attributes, with no
        // anchor element.
        if (!el.Placeholder.IsNullOrEmpty())
        {
            yield return new DOMAutoAnchor { Text = el.Placeholder, AnchorType = DOMAutoAnchorType.Placeholder };
        }

        if (!el.AriaLabel.IsNullOrEmpty())
        {
            yield return new DOMAutoAnchor { Text = el.AriaLabel, AnchorType = DOMAutoAnchorType.AriaLabel };
        }

        if (!el.Title.IsNullOrEmpty())
        {
            yield return new DOMAutoAnchor { Text = el.Title, AnchorType = DOMAutoAnchorType.Title };
        }
    }

    /// <summary>
    /// Takes the last two valid labels in reverse order, e.g. [A, B, C] gives C then B; if C's
    /// region is at least 0.9 similar to the element's own region, B is returned instead.
    /// </summary>
    private static WebElementData TryFindLabelWithValidText(WebElementData el, List<WebElementData> labels)
    {
        var candidates = labels.FindAll(l => l.IsLabelByTag() && l.HasValidText()).AsEnumerable().Reverse().Take(2)
            .ToList();
        var label = candidates.FirstOrDefault();
        var last = candidates.LastOrDefault();
        // Both are null only when no label qualifies; with one candidate, label and last are the
        // same element, so that element is returned.
        if (label == null || last == null)
        {
            return label;
        }

        if (label.AbsoluteRegion.IsSimilar(el.AbsoluteRegion, 0.9))
        {
            label = last;
        }

        return label;
    }

    #endregion

    /// <summary>
    /// Numbers the extracted nodes breadth-first from rootElementId + 1, starting each pass at the
    /// unnumbered node whose extraction id has the lowest numeric suffix. Non-extracted DOM nodes
    /// are walked through but pass down the ids of the nearest extracted ancestor.
    /// </summary>
    private static void FillIdAndParentId(
        DOMCache cache,
        List<DOMRawUiNodeElement> extracted, int rootElementId)
    {
        // Passes repeat until every extracted node is in this set.
        var updated = new HashSet<DOMRawUiNodeElement>();
        // ToDictionary throws if two entries share the same DOMElement.
        var extractedElements =
            extracted.ToDictionary(e => e.DOMElement, e => e);

        var currentId = rootElementId;
        while (extracted.Count > updated.Count)
        {
            var minIndex = int.MaxValue;
            DOMRawUiNodeElement minIndexValue = null!;
            foreach (var element in extracted.Where(e => !updated.Contains(e)))
            {
                var id = element.DOMElement.ElementExtractionId;
                // The text after the last underscore must parse as an int, e.g. "node_3_17" gives
                // 17; any other suffix makes int.Parse throw.
                var index = int.Parse(id.Substring(id.LastIndexOf('_') + 1));
                if (index < minIndex)
                {
                    minIndexValue = element;
                    minIndex = index;
                }
            }

            if (minIndexValue == null)
            {
                // Shouldn't happen, but avoid infinite looping
                break;
            }

            // A list with a moving read index serves as the queue; each pass root gets ParentId -1
            // and a null DOMParentId.
            var queue = new List<Tuple<WebElementData, int, string>>()
            {
                new(minIndexValue.DOMElement, -1, null!)
            };
            var qIdx = 0;
            while (qIdx < queue.Count)
            {
                var (el, parentId, domParentId) = queue[qIdx++];
                if (extractedElements.TryGetValue(el, out var element))
                {
                    element.Id = ++currentId;
                    element.ParentId = parentId;
                    element.DOMId = el.ElementExtractionId;
                    element.DOMParentId = domParentId;
                    updated.Add(element);
                    // Children of an extracted node link to it; children of a skipped node inherit
                    // the ids that were passed into it.
                    parentId = element.Id;
                    domParentId = element.DOMId;
                }

                if (cache.ElementsByParentExtractionId.TryGetValue(el.ElementExtractionId,
                        out var children))
                {
                    queue.AddRange(children.Select(ch => new Tuple<WebElementData, int, string>(ch, parentId, domParentId)));
                }
            }
        }
    }
    
    /// <summary>
    /// Rebuilds cache.Elements from the kept elements. Hidden, node-less, zero-size and ignored
    /// elements are dropped, and so is any element that lies inside a visible input of at least its
    /// size without matching one of the keep rules.
    /// </summary>
    private static void CleanElements(DOMCache cache)
    {
        var filteredElements = new HashSet<WebElementData>();
        // This snapshot is taken before filtering, so an input that is dropped later still counts
        // as a covering input.
        var inputElements = cache.GetInputElements().ToArray();
        var elements = cache.Elements;
        foreach (var element in elements)
        {
            if (element.Node is null || element.IsHidden || element.IsEmptySize)
            {
                continue;
            }

            // Ignore Non-descriptive elements
            // Ignore tag spans and parents
            if (!element.ElementTypeSource.IsDOMOrFrameworkBased()
                && cache.GetChildren(element, f => f.IsInputFile()).Any())
            {
                // Elements whose type is neither DOM nor framework based and that have a
                // file-input child are marked ignored and left out.
                element.Ignore();
                continue;
            }

            // For now keep all table related elements
            if (element.IsTableElement())
            {
                filteredElements.Add(element);
                continue;
            }

            if (element.IsInputComponentElement())
            {
                // Input components are kept only when TryGetParent finds a parent that is an input
                // element.
                if (cache.TryGetParent(element, e => e.IsInputElement(), out _))
                {
                    filteredElements.Add(element);
                }

                continue;
            }

            // The covering input is the first other visible input that overlaps this element by
            // 0.8 and has at least its area.
            var inputParent = inputElements.FirstOrDefault(ie =>
                ie != element && !ie.IsHidden && ie.AbsoluteRegion.Overlaps(element.AbsoluteRegion, 0.8)
                && ie.AbsoluteRegion.Area() >= element.AbsoluteRegion.Area());
            if (element.ElementType == UIElementType.Text)
            {
                if (element.IsValidTextElement())
                {
                    // Valid text elements are kept, and they record the input that covers them, or
                    // null.
                    element.ContainedByInputElement = inputParent;
                    filteredElements.Add(element);
                }

                continue;
            }

            // Equal-size duplicates are compared by areas cast to int, then by type-source
            // priority.
            if (element.IsInputElement()
                && inputParent != null
                && ((int)inputParent.AbsoluteRegion.Area(), (int)element.AbsoluteRegion.Area()) is var (ia, ea)
                && ia == ea)
            {
                var elementTypeSourcePriority = element.ElementTypeSource.GetPriority();
                var inputParentTypeSourcePriority = inputParent.ElementTypeSource.GetPriority();
                if (elementTypeSourcePriority > inputParentTypeSourcePriority)
                {
                    filteredElements.Add(element);
                    continue;
                }

                // With equal priority, whichever of two matching inputs is processed first is
                // kept; the second sees the first already kept, so it falls through and is dropped
                // because it has a covering input.
                if (elementTypeSourcePriority == inputParentTypeSourcePriority 
                    && !filteredElements.Contains(inputParent))
                {
                    filteredElements.Add(element);
                    continue;
                }
            }

            if (inputParent == null)
            {
                filteredElements.Add(element);
                continue;
            }
        }

        cache.Elements = filteredElements.ToArray();
    }

    private void EnrichElementsFromChildren(DOMCache cache)
    {
        cache.Elements.ForEach(e => EnrichFromChildren(cache, e));
    }

    /// <summary>
    /// Fills a non-DOM input, or a DOMFeatures one, from a DOM- or framework-based input nearby.
    /// When the current node has no input children, the search climbs to its parent while that
    /// parent is less than twice the element's height and width, e.g. a 100x30 element climbs into
    /// a 150x40 parent but stops at a 100x60 one.
    /// </summary>
    private void EnrichFromChildren(DOMCache cache, WebElementData element)
    {
        if (!element.IsInputElement())
        {
            return;
        }

        if (element.ElementTypeSource.IsDOMBased()
            && element.ElementTypeSource != ElementTypeSource.DOMFeatures)
        {
            return;
        }

        var current = element;
        while (true)
        {
            // Excluding the element itself matters once the search has climbed, because the
            // element is then among the parent's children.
            var children = cache.GetChildren(current, f => f.IsInputElement() && f != element).ToArray();
            _logger?.Debug?.Write($"Found children for enrichment: {children.Count()}. ElementId: '{element.ElementExtractionId}'");
            var sourceChild = children.Where(f => f.ElementTypeSource.IsDOMOrFrameworkBased()).SingleOrDefaultSafe();
            if (sourceChild != null)
            {
                _logger?.Debug?.Write($"  Found source child for enrichment. ElementId: '{sourceChild.ElementExtractionId}'");
                EnrichFromElement(element, sourceChild);
                break;
            }

            // Inputs are present but SingleOrDefaultSafe returned no source child, so the search
            // stops here instead of climbing.
            if (children.Length > 0)
            {
                _logger?.Warning?.Write($"  Children found without a valid source child for enrichment.");
                break;
            }

            // DOM fallback
            if (!cache.TryGetParent(current, out var parent)
                || parent.AbsoluteRegion.Height >= element.AbsoluteRegion.Height * 2
                || parent.AbsoluteRegion.Width >= element.AbsoluteRegion.Width * 2)
            {
                break;
            }

            current = parent;
        }
    }

    /// <summary>
    /// Copies data into the container only where the container lacks it, except option Name, which
    /// is overwritten, and Selected, which is ORed.
    /// </summary>
    private static void EnrichFromElement(WebElementData container, WebElementData element)
    {
        if (element.ElementType is UIElementType.CheckBox or UIElementType.Radio)
        {
            container.Name = element.Name;
            container.Selected |= element.Selected;
        }

        if (container.AutoAnchor == null)
        {
            // An adopted anchor element is marked as used, which keeps it out of later positional
            // searches and text merging.
            container.AutoAnchor = element.AutoAnchor;
            if (container.AutoAnchor?.Anchor != null)
            {
                container.AutoAnchor.Anchor.IsUsedAsAnchor = true;
            }
        }
        else if (element.AutoAnchor != null
                 && container.AutoAnchor.IsWeakAnchor() && element.AutoAnchor.IsStrongAnchor())
        {
            container.AutoAnchor = element.AutoAnchor;
        }

        // Zero counts as unset for the date-time enums.
        if (container.DateTimeComponentType == 0)
        {
            container.DateTimeComponentType = element.DateTimeComponentType;
        }

        if (container.DateTimeType == 0)
        {
            container.DateTimeType = element.DateTimeType;
        }

        if (string.IsNullOrWhiteSpace(container.MinDate))
        {
            container.MinDate = element.MinDate;
        }

        if (string.IsNullOrWhiteSpace(container.MaxDate))
        {
            container.MaxDate = element.MaxDate;
        }

        // Only null counts as missing here, so an empty input value on the container is kept.
        if (container.InputValue == null)
        {
            container.InputValue = element.InputValue;
        }

        if (string.IsNullOrWhiteSpace(container.Placeholder))
        {
            container.Placeholder = element.Placeholder;
        }

        if (string.IsNullOrWhiteSpace(container.Title))
        {
            container.Title = element.Title;
        }

        if (string.IsNullOrWhiteSpace(container.AriaLabel))
        {
            container.AriaLabel = element.AriaLabel;
        }

        // In some occasions (i.e. MUI select), plain input doesn't have any aria labels or other props. We lose
        // the reference to the options if an enrichment is made row data.
        if (element.OptionsAsString != null && container.OptionsAsString == null)
        {
            container.OptionsAsString = element.OptionsAsString;
        }

        // The higher of the two execution priorities is kept.
        container.ExecutionPriority = Math.Max(container.ExecutionPriority, element.ExecutionPriority);
        container.ClickPointInfo ??= element.ClickPointInfo;
    }

    /// <summary>
    /// Inputs, input components and tables are relevant; with full extraction, labels are too.
    /// </summary>
    private static bool IsRelevantElement(WebElementData e, AnalysisRequest request)
    {
        var basic = e.IsInputOrInputComponentElement() || e.IsTableElement();
        if (!request.EnableFullExtraction)
        {
            return basic;
        }

        return basic || e.ElementType == UIElementType.Label;
    }

    /// <summary>
    /// The checks run in order: hidden-text, label or legend, already-used-anchor and relevant
    /// children never merge. A hidden child merges only if its inner text is blank. A label or
    /// legend parent then accepts any remaining child, while other parents accept only inline
    /// children.
    /// </summary>
    private static bool CanMergeText(WebElementData parent, WebElementData child, AnalysisRequest request)
    {
        if (child.ContainsHiddenText)
        {
            return false;
        }

        if (child.IsLabelByTag() || child.IsLegendByTag())
        {
            return false;
        }

        if (child.IsUsedAsAnchor)
        {
            return false;
        }

        if (child.IsHidden && !string.IsNullOrWhiteSpace(child.InnerText))
        {
            return false;
        }

        if (IsRelevantElement(child, request))
        {
            return false;
        }

        if (parent.IsLabelByTag() || parent.IsLegendByTag())
        {
            return true;
        }

        if (!child.IsInlineElement())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Clipping is set on the clone returned by _driverService rather than on the node passed in,
    /// and null is returned when cloning yields nothing.
    /// </summary>
    private IUiNodeX GetUiNodeXFromRegion(IUiNodeX node, Rectangle clippingRegion)
    {
        var nodeX = _driverService.Clone(node);
        if (nodeX == null)
        {
            return null;
        }
        _driverService.SetClippingRegion(nodeX, clippingRegion);
        return nodeX;
    }
}
