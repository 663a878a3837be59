/*
 * Assigns UI element types to the elements of a DOMCache from three sources and then picks
 * auto-anchors for the typed elements. Hidden DOM inputs hand their type to a visible parent,
 * sibling, wrapper or label. Computer-vision detections are matched to DOM elements by where their
 * centers fall and how similar their regions are. Element definitions of the same pixel size turn
 * single checkboxes and radio buttons into groups. All methods change the cached WebElementData
 * objects in place. Wrapper anchors are copied through IsRepresentedBy, so they only arrive if
 * FillInputElementFromHiddenElement ran first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Models.CV;

// ReSharper disable once CheckNamespace

namespace UiPath.Semantic.Activities.Services;

internal partial class DOMExtractorService : IDOMExtractorService
{
    /// <summary>
    /// Takes each hidden element whose DOM type is an input and moves that type onto a visible
    /// element. The first match in a fixed order wins and ends the work for that element. Dropdowns
    /// try a same-sized parent, then a combobox sibling. Checkboxes and radio buttons try a parent
    /// of the same type, then a small wrapper ancestor, then a label whose for attribute names the
    /// element's id, then an enclosing label.
    /// </summary>
    private static void FillInputElementFromHiddenElement(DOMCache cache, AnalysisRequest request)
    {
        cache.Elements.Where(e => e.IsHidden).ForEach(e =>
        {
            if (!TryGetElementTypeByDOM(e, request, out var elType, out _) || !elType.IsInputElement())
            {
                return;
            }

            if (elType == UIElementType.Dropdown)
            {
                // The predicate accepts any parent, so this only fails when the element has no
                // parent; the dropdown is then left untyped.
                if (!cache.TryGetParent(e, _ => true, out var parent))
                {
                    return;
                }

                // The parent takes over only for a select tag, and only when the parent is visible
                // and its region is similar to the hidden element's region.
                if (e.IsSelectByTag() && !parent.IsHidden && parent.AbsoluteRegion.IsSimilar(e.AbsoluteRegion))
                {
                    EnrichFromElement(parent, e);
                    parent.ElementType = elType;
                    parent.ElementTypeSource = ElementTypeSource.DOMParent;
                    return;
                }

                // Another input child under the same parent blocks the transfer. This keeps the
                // dropdown type from landing on a sibling beside an existing input.
                var parentChildren = cache.GetChildren(parent).ToList();
                if (parentChildren.Any(el => el.IsInputElement() && !ReferenceEquals(el, e)))
                {
                    return;
                }
                // The role comparison ignores case; a null AriaRole gives null and never matches.
                var comboBox = parentChildren.FirstOrDefault(el => el.AriaRole?.ToLowerInvariant() == "combobox");
                if (comboBox is not null)
                {
                    EnrichFromElement(comboBox, e);
                    comboBox.ElementType = elType;
                    comboBox.ElementTypeSource = ElementTypeSource.DOMSibling;
                    return;
                }
            }
            // A dropdown that found neither a parent nor a combobox reaches this point and is left
            // unchanged, because this branch only handles checkbox and radio types.
            if (elType is UIElementType.Checkbox or UIElementType.RadioButton)
            {
                // Parent
                if (cache.TryGetParent(e, el => el.ElementType == elType, out var parent) &&
                    parent is not null)
                {
                    // The parent already has the same type, so only its data is enriched; its type
                    // source is left as it was.
                    EnrichFromElement(parent, e);
                    return;
                }

                if (TryGetElementForHiddenRadioOrCheckbox(cache, e, out var hiddenParent))
                {
                    // Only this path links the hidden input to its wrapper. FillAutoAnchors later
                    // uses that link to copy the input's anchor onto the wrapper.
                    e.IsRepresentedBy = hiddenParent;
                    EnrichFromElement(hiddenParent, e);
                    hiddenParent.ElementType = elType;
                    hiddenParent.ElementTypeSource = ElementTypeSource.DOMParent;
                    return;
                }

                // Label For
                if (!e.Id.IsNullOrEmpty() &&
                    cache.ElementsByForAttribute.TryGetValue(e.Id, out var labels))
                {
                    // When several labels name the same id, the last one in the list is used.
                    var label = labels.LastOrDefault();
                    if (label is not null)
                    {
                        EnrichFromElement(label, e);
                        label.ElementType = elType;
                        label.ElementTypeSource = ElementTypeSource.DOMLabelFor;
                        return;
                    }
                }

                // Label Parent
                if (TryGetLabelForRadioOrCheckbox(e, cache, out var l) && !ReferenceEquals(l, e))
                {
                    // The label search starts at e itself, so the reference check above rejects a
                    // hidden input that is itself a label tag.
                    EnrichFromElement(l, e);
                    l.ElementType = elType;
                    l.ElementTypeSource = ElementTypeSource.DOMLabelParent;
                    return;
                }
            }
        });
    }
    
    /// <summary>
    /// Climbs the ancestors and skips any that are hidden or smaller than 10 px on either side. The
    /// first remaining ancestor must be at most 80 px in both dimensions, and e must be its only
    /// input child; otherwise the search fails. Example: a visible 24x24 span succeeds, but a
    /// 120x30 div fails because its width is over 80.
    /// </summary>
    private static bool TryGetElementForHiddenRadioOrCheckbox(DOMCache cache, WebElementData e, out WebElementData result)
    {
        result = null;
        var currentElement = e;
        while (cache.TryGetParent(currentElement, out var parent))
        {
            currentElement = parent;
            var height = currentElement.AbsoluteRegion.Height;
            var width = currentElement.AbsoluteRegion.Width;
            if (currentElement.IsHidden || height < 10 || width < 10)
            {
                continue;
            }
            if (height > 80 || width > 80)
            {
                return false;
            }

            var children = cache.GetChildren(currentElement, el => el.IsInputElement());
            if (children.SingleOrDefaultSafe() != e)
            {
                return false;
            }

            result = currentElement;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only radio buttons that are label tags use the fallback chain; every other element uses
    /// GetValidText alone.
    /// </summary>
    private static string GetText(WebElementData data)
    {
        if (data.IsLabelByTag() && data.ElementType == UIElementType.RadioButton)
        {
            return GetRadioLabelText(data);
        }
        return data.GetValidText();
    }

    /// <summary>
    /// Returns the first non-blank value among valid text, aria-label and input value. When all
    /// three are blank it returns an empty string, not null.
    /// </summary>
    private static string GetRadioLabelText(WebElementData data)
    {
        var text = data.GetValidText();
        if (!string.IsNullOrWhiteSpace(text))
        {
            return text;
        }

        if (!string.IsNullOrWhiteSpace(data.AriaLabel))
        {
            return data.AriaLabel;
        }

        if (!string.IsNullOrWhiteSpace(data.InputValue))
        {
            return data.InputValue;
        }

        return string.Empty;
    }
    
    /// <summary>
    /// A CV input counts as a dropdown when a dropdown detection inside it touches a band 20 px
    /// tall that runs from the input's center to its right edge. Example: an input at
    /// (0,0)-(200,40) has its center at (100,20), so the band is LTRB(100,10,200,30); a dropdown
    /// detection at (170,12)-(190,28) intersects the band, so the result is true.
    /// </summary>
    private static bool IsCvDropdown(DOMCache cache, CvElementData element)
    {
        if (element.CategoryType.ToUIElementType() != UIElementType.Input)
        {
            return false;
        }
        
        var associatedDropDownDim = cache.CVData.Elements
            .Where(e => e.CategoryType == VisionCategoryType.Dropdown && element.Rectangle.Contains(e.Rectangle))
            .SingleOrDefaultSafe();

        if (associatedDropDownDim == null)
        {
            return false;
        }

        var midTop = element.Rectangle.Center();
        var dropDownMenuSearch = System.Drawing.Rectangle.FromLTRB(midTop.X, midTop.Y - 10, element.Rectangle.Right, midTop.Y + 10);
        return dropDownMenuSearch.IntersectsWith(associatedDropDownDim.Rectangle);
    }
    
    /// <summary>
    /// Goes through the CV detections for buttons, inputs, images, checkboxes and dropdowns, top to
    /// bottom and then left to right. For each one it looks at the visible DOM elements that
    /// contain the detection's center, smallest area first. It either finds that an existing DOM
    /// input already covers the detection, or it picks a candidate that is given the CV type.
    /// </summary>
    private static void FillElementTypeByCV(DOMCache cache, AnalysisRequest request)
    {
        if (cache.CVData?.Elements == null)
        {
            return;
        }
        foreach(var el in cache.CVData.Elements
                    .OrderBy(e => e.Rectangle.Top)
                    .ThenBy(e => e.Rectangle.Left)
                    .Where(e => e.CategoryType is (VisionCategoryType.Button or VisionCategoryType.Input or VisionCategoryType.Image or VisionCategoryType.Checkbox or VisionCategoryType.Dropdown)))
        {
            var center = el.Rectangle.Center();
            WebElementData candidate = null;
            var cvElType = el.CategoryType.ToUIElementType();

            // The dropdown check runs before the image filter, so an input detection may become a
            // dropdown here.
            if (IsCvDropdown(cache, el))
            {
                cvElType = UIElementType.Dropdown;
            }
            if (!request.EnableFullExtraction && cvElType == UIElementType.Image)
            {
                continue;
            }

            // Setting this to false means an existing DOM input covers the detection and nothing
            // gets assigned. The overlayCandidates list collects inputs that did not cover the
            // detection outright; a candidate whose region matches one of them is not retyped.
            var continueCandidateSearch = true;
            var overlayCandidates = new List<WebElementData>();

            // get element with center contained that has minimum size and is relevant to webpage
            // if multiple such elements exist, get with preference input/checkbox/radiobutton/button
            var candidates = cache.Elements
                .Where(e => !e.IsHidden && e.AbsoluteRegion.Contains(center))
                .OrderBy(e => e.AbsoluteRegion.Area()).ToArray();
            foreach (var c in candidates)
            {
                if (c.ElementType.IsInputElement())
                {
                    // An input with the same region keeps its type. The only exception is an
                    // upgrade to Dropdown when CV sees a dropdown there.
                    if (c.AbsoluteRegion.IsSimilar(el.Rectangle))
                    {
                        if (cvElType == UIElementType.Dropdown && c.ElementType != UIElementType.Dropdown)
                        {
                            c.ElementType = cvElType;
                            c.ElementTypeSource = ElementTypeSource.CV;
                        }
                        continueCandidateSearch = false;
                        break;
                    }

                    // A checkbox or radio button larger than 10x10 that contains the center counts
                    // as covering the detection, even when the sizes differ.
                    if (c.ElementType is UIElementType.Checkbox or UIElementType.RadioButton &&
                        c.AbsoluteRegion.Width > 10 && c.AbsoluteRegion.Height > 10)
                    {
                        continueCandidateSearch = false;
                        break;
                    }

                    // For content-editable inputs only the widths are compared, with a ratio of
                    // 0.9; height is not checked.
                    if (cvElType == UIElementType.Input && c.IsContentEditable)
                    {
                        // Since we leave empty text in UiPath.UIAutomationNext.Extensions.Services.DOMExtractorService.EnrichFromElement
                        if (el.Rectangle.Width.IsSimilar(c.AbsoluteRegion.Width, 0.9))
                        {
                            continueCandidateSearch = false;
                            break;
                        }
                    }

                    // After an input element is recorded here, the checks below still run for it
                    // in the same pass, so it can still become the candidate.
                    overlayCandidates.Add(c);
                }

                // A button whose region is similar to the detection's region ends the search at
                // once for input and image detections.
                if ((cvElType.IsInputElement() || cvElType == UIElementType.Image) && (c.IsButtonByTag() || c.IsButtonByRole()))
                {
                    if (c.AbsoluteRegion.IsSimilar(el.Rectangle))
                    {
                        candidate = c;
                        break;
                    }
                }

                // Elements that are inputs by role match with a looser 0.7 similarity.
                if (cvElType.IsInputElement() && c.IsInputByRole() && 
                    c.AbsoluteRegion.IsSimilar(el.Rectangle, 0.7))
                {
                    candidate = c;
                    break;
                }

                // A general region match. When several elements match, the current candidate is
                // replaced unless ClosestByArea picks the current candidate's region.
                if (el.Rectangle.Contains(c.AbsoluteRegion, threshold: 0.9) ||
                    (c.AbsoluteRegion.Contains(el.Rectangle) && c.AbsoluteRegion.IsSimilar(el.Rectangle, 0.8)) ||
                    (c.AbsoluteRegion.IsSimilar(el.Rectangle, 0.8)))
                {
                    if (candidate == null || el.Rectangle.ClosestByArea(candidate.AbsoluteRegion, c.AbsoluteRegion) !=
                        candidate.AbsoluteRegion)
                    {
                        candidate = c;
                    }
                }

                // The elements are sorted by ascending area, so the search stops at the smallest
                // element that encloses the whole detection.
                if (c.AbsoluteRegion.Contains(el.Rectangle))
                {
                    break;
                }
            }
            if (!continueCandidateSearch)
            {
                continue;
            }

            if (candidate == null)
            {
                // A fallback for checkbox and radio detections only: it uses the smallest element
                // that contains the center. Iframes are rejected, and so are elements whose height
                // differs by more than 10 px; for example, a 30 px element against a 16 px
                // detection differs by 14 and is dropped.
                if (cvElType is UIElementType.RadioButton or UIElementType.Checkbox)
                {
                    candidate = candidates.FirstOrDefault();
                    if (candidate is not null && candidate.IsIFrameByTag())
                    {
                        candidate = null;
                    }
                    if (candidate is not null)
                    {
                        if(Math.Abs(candidate.AbsoluteRegion.Height - el.Rectangle.Height) > 10)
                        {
                            candidate = null;
                        }
                    }
                    if (candidate is not null)
                    {
                        // The fallback is also dropped when the element has a visible child of the
                        // same type whose type came from the DOM or a framework.
                        if (cache.GetChildren(candidate)
                            .Where(e => e.ElementType == cvElType &&
                                        e.IsHidden is false &&
                                        e.ElementTypeSource.IsDOMOrFrameworkBased())
                            .SingleOrDefaultSafe() is not null)
                        {
                            candidate = null;
                        }
                    }
                }
            }

            if (candidate is not null)
            {
                // A candidate with the same region as an input seen earlier keeps that input's
                // type. The input can only be upgraded to Dropdown, and the candidate itself is
                // not changed.
                var overlayParent = overlayCandidates
                    .FirstOrDefault(c => c.AbsoluteRegion.IsSimilar(candidate.AbsoluteRegion));

                if (overlayParent is not null)
                {
                    if (cvElType == UIElementType.Dropdown && overlayParent.ElementType != UIElementType.Dropdown)
                    {
                        overlayParent.ElementType = cvElType;
                        overlayParent.ElementTypeSource = ElementTypeSource.CV;
                    }

                    continue;
                }

                if (!request.EnableFullExtraction && cvElType == UIElementType.Image)
                {
                    continue;
                }

                if (!IsValidCandidateForCv(candidate, cvElType))
                {
                    // Only this detection is skipped; later CV detections in the top-to-bottom,
                    // left-to-right order are still processed.
                    continue;
                }

                candidate.ElementType = cvElType;
                candidate.ElementTypeSource = ElementTypeSource.CV;

                if (cvElType is UIElementType.RadioButton or UIElementType.Checkbox)
                {
                    // Selected is stored as 1 when CV sets the IsSelected flag and as 0 otherwise.
                    candidate.Selected = el.Flag.HasFlag(CvFlagType.IsSelected) ? 1 : 0;
                }


                cache.AddToElementDefinitions(candidate, cvElType);
            }
        } 
     
    }
    
    /// <summary>
    /// Icons are not accepted as radio buttons or checkboxes.
    /// </summary>
    /// <returns>False if the element is an icon detected as a radio button or checkbox.</returns>
    private static bool IsValidCandidateForCv(WebElementData element, UIElementType cvElType)
    {
        if (cvElType is UIElementType.RadioButton or UIElementType.Checkbox)
        {
            if (element.IsIcon())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Uses size-matched element definitions to retype checkboxes and radio buttons as groups. The
    /// toBeFilled list starts with untyped or info-box elements that are not content-editable and
    /// are either standard size or of a listed kind. An element is only retyped when no similar
    /// element of the same size is already in the list. Each retyped element is added to the list,
    /// which blocks later similar elements of that size.
    /// </summary>
    private static void FillElementTypeByElementDefinition(DOMCache cache, AnalysisRequest request)
    {
        if (cache.ElementDefinitions.IsNullOrEmpty())
        {
            return;
        }
        var toBeFilled = cache.Elements.Where(e =>
                (request.EnableFullExtraction || e.ElementType != UIElementType.Image) &&
                e.ElementType is UIElementType.Unknown or UIElementType.InfoBox &&
                !e.IsContentEditable &&
                (e.IsStandardSize || e.TypeIn(e => e.IsListbox, 
                    (r, _) => r.ElementType == UIElementType.Listbox, 
                    e => e.IsButtonByTag() || e.IsButtonByRole(), 
                    e => e.IsInputByTag() || e.IsInputByRole()))).ToList();
        
        foreach (var el in cache.Elements.Where(e => 
                     (request.EnableFullExtraction || (e.ElementType != UIElementType.Image && e.ElementType != UIElementType.Unknown)) &&
                     e.ElementType.IsInputElement()))
        {
            var size = el.AbsoluteRegion.Size;

            // Definitions are looked up by exact pixel size; elements with no definitions of their
            // size are skipped.
            if (!cache.ElementDefinitionsBySize.TryGetValue(size, out var defs))
            {
                continue;
            }

            var definition = cache.GetElementDefinition(el);

            // Together these terms require all of the following: the element's own structure is
            // Unknown or None; the reference's structure is Unknown, None, InputWithPlaceholder,
            // LabelInput or Any; the reference is a checkbox group or radio button group; and the
            // element is a checkbox or radio button.
            var refDef = defs.FirstOrDefault(_ => definition.Structure is not (DefinitionStructure.InputWithPlaceholder or DefinitionStructure.LabelInput or DefinitionStructure.Any) &&
                                                  _.Structure is 
                                                      DefinitionStructure.Unknown or DefinitionStructure.None or
                                                  (DefinitionStructure.InputWithPlaceholder or DefinitionStructure.LabelInput or DefinitionStructure.Any) && definition.Structure is 
                                                      DefinitionStructure.Unknown or DefinitionStructure.None &&
                                                  _.ElementType is UIElementType.CheckboxGroup or UIElementType.RadioButtonGroup &&
                                                  el.ElementType is UIElementType.Checkbox or UIElementType.RadioButton);
            
            if (refDef != null && 
                !toBeFilled.Where(e => e.AbsoluteRegion.Size == size).Any(c => c.IsSimilar(el)))
            {
                el.ElementType = refDef.ElementType;
                el.ElementTypeSource = ElementTypeSource.ElementDefinition;
                toBeFilled.Add(el);
            }
        }
    }



    /// <summary>
    /// Gives every input element without an anchor the first result of GetAutoAnchors. The anchor
    /// element is marked as used only when the input is visible. After that, anchors pass from
    /// inputs linked through IsRepresentedBy to their wrappers.
    /// </summary>
    private static void FillAutoAnchors(DOMCache cache)
    {
        cache.GetInputElements().Where(e => e.AutoAnchor == null).ForEach(e =>
        {
            e.AutoAnchor = GetAutoAnchors(e, cache).FirstOrDefault();
            if (e.AutoAnchor?.Anchor != null && !e.IsHidden)
            {
                e.AutoAnchor.Anchor.IsUsedAsAnchor = true;
            }
        });

        cache.Elements.Where(e => e.IsRepresentedBy is not null && e.AutoAnchor is not null).ForEach(e =>
        {
            var wrapper = e.IsRepresentedBy;
            // Wrappers that already have an anchor keep it, so the first linked input to reach the
            // wrapper decides its anchor.
            if (wrapper.AutoAnchor is not null)
            {
                // do not overwrite existing wrapper anchors
                return;
            }
            wrapper.AutoAnchor = e.AutoAnchor;
        });
    }

    /// <summary>
    /// Works like the first pass of FillAutoAnchors, but only for elements typed as Group that also
    /// carry the group role and have no anchor yet.
    /// </summary>
    private static void FillAutoAnchorsForGroups(DOMCache cache)
    {
        cache.Elements.Where(e => e.AutoAnchor == null && e.ElementType == UIElementType.Group && e.IsGroupByRole()).ForEach(e =>
        {
            e.AutoAnchor = GetAutoAnchors(e, cache).FirstOrDefault();
            if (e.AutoAnchor?.Anchor != null && !e.IsHidden)
            {
                e.AutoAnchor.Anchor.IsUsedAsAnchor = true;
            }
        });
    }

    /// <summary>
    /// Climbs from the element through its parents and returns the first label tag it finds, which
    /// may be the element itself. At each ancestor above the start it stops with no result when the
    /// ancestor has a visible input child other than the element. This keeps the label from being
    /// shared with another control.
    /// </summary>
    private static bool TryGetLabelForRadioOrCheckbox(WebElementData element, DOMCache cache, out WebElementData label)
    {
        label = null;
        var currentElement = element;
        while (currentElement is not null)
        {
            if (!ReferenceEquals(currentElement, element))
            {
                var children = cache.GetChildren(currentElement, f => f.IsInputElement() && !f.IsHidden && !ReferenceEquals(f, element));
                if (children.Any())
                {
                    break;
                }
            }

            if (currentElement.IsLabelByTag())
            {
                label = currentElement;
                return true;
            }
            if (!cache.TryGetParent(currentElement, out var parent))
            {
                break;
            }
            currentElement = parent;
        }

        return label is not null;
    }
}
