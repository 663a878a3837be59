/*
 * Turns cached web element data into UI element types, containers, screen positions, anchors and
 * schema output for a DOM extractor. FillElementTypeByDOM assigns each cached element a type from
 * its DOM properties. FillRelevantContainers walks upward from relevant and text elements and
 * marks grouping ancestors as Container. FillAbsoluteRegionAsync maps driver nodes to cached
 * elements by extraction id. FillAbsolutePositionForTextNodes then places text nodes inside the
 * parent whose Node and AbsoluteRegion were set by that step. Most helpers change the shared
 * DOMCache entries or the element objects in place rather than returning copies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Services
{
    partial class DOMExtractorService : IDOMExtractorService
    {
        #region private methods

        /// <summary>
        /// When HighlightElements is set, every element is returned as given; otherwise only schema
        /// inputs, their labels and elements holding an extracted table are returned.
        /// </summary>
        private static IEnumerable<IRawElement> GetElementsToHighlight(DOMRawUiNodeElement[] elements, SchemaElement[] schemaElems, DOMSettings settings)
        {
            if (settings.HighlightElements)
            {
                return elements;
            }
            else
            {
                // Concat does not remove duplicates, so an element that is both a schema input and
                // a table holder, or a label that is also an input, can appear twice.
                return schemaElems.Select(e => e.RawElement)
                .Concat(schemaElems.Where(e => e.RawLabel != null).Select(e => e.RawLabel))
                .Concat(elements.Where(e => e.DOMElement?.ExtractedTable != null).Select(e => e))
                .ToArray();
            }
        }

        /// <summary>
        /// Filters to schema-eligible inputs, builds one SchemaElement per element and drops any
        /// whose key resolved to null or whitespace. The key filter runs after construction because
        /// GetKey is only evaluated inside the projection.
        /// </summary>
        private static SchemaElement[] GetSchemaElements(DOMRawUiNodeElement[] elements, DOMSettings settings, Point areaOffset)
        {
            return elements
                .Where(e => IsValidInputElementForSchema(e, settings))
                .Select(e =>
                {
                    var schemaElement = new SchemaElement()
                    {
                        Key = GetKey(e),
                        IsPlaceholder = string.IsNullOrWhiteSpace(e.TextAnchor),
                        Value = e.Value,
                        RawElement = e,
                        RawLabel = e.Anchor,
                        DateFormat = GetSchemaElementDateFormat(e),
                        Bounds = e.Area.OffsetWith(areaOffset),
                    };

                    // IsChecked is filled only for radio buttons and checkboxes; every other input
                    // keeps the default value.
                    if (e.IsRadioOrCheckbox)
                    {
                        schemaElement.IsChecked = e.DOMElement.IsSelected;
                    }

                    return schemaElement;
                })
                .Where(e => !string.IsNullOrWhiteSpace(e.Key)).ToArray();
        }

        /// <summary>
        /// Builds a schema table for each DOM table element, positions it with the same areaOffset
        /// as the input elements, and lets WhereNotNull drop null conversions.
        /// </summary>
        private static SchemaElementTable[] GetSchemaTables(DOMRawUiNodeElement[] elements, Point areaOffset)
        {
            return elements
                .Where(e => e.DOMElement.IsTableElement())
                .Select(e =>
                {
                    var table = e.DOMElement.ExtractedTable.ToSchemaElementTable(e);
                    table.Bounds = e.Area.OffsetWith(areaOffset);

                    return table;
                }).WhereNotNull().ToArray();
        }

        /// <summary>
        /// A date group's combined format takes precedence over the element's own date info; with
        /// neither present the result is null.
        /// </summary>
        private static string GetSchemaElementDateFormat(DOMRawUiNodeElement element)
        {
            if (element.DateTimeGroupInfo != null)
            {
                return element.DateTimeGroupInfo.GetFormat();
            }
            else
            {
                return element.DateTimeInfo?.FormatInfo?.Format;
            }
        }

        /// <summary>
        /// Resolves the label text in priority order: the Anchor's text, then TextAnchor, then the
        /// DOM auto-anchor's text, otherwise null. An Anchor that is the element itself is skipped;
        /// CollectAnchorsFromRelations handles that case by putting the placeholder into
        /// TextAnchor, so such elements take their key from the second branch.
        /// </summary>
        private static string GetKey(DOMRawUiNodeElement element)
        {
            if (element.Anchor != null &&
                !ReferenceEquals(element.Anchor, element) &&
                !string.IsNullOrWhiteSpace(element.Anchor.Text))
            {
                return element.Anchor.Text;
            }

            if (!string.IsNullOrWhiteSpace(element.TextAnchor))
            {
                return element.TextAnchor;
            }

            if (element.DOMElement.AutoAnchor != null && !string.IsNullOrWhiteSpace(element.DOMElement.AutoAnchor.Text))
            {
                return element.DOMElement.AutoAnchor.Text;
            }

            return null;
        }

        private static bool IsValidInputElementForSchema(DOMRawUiNodeElement element, DOMSettings settings)
        {
            if (!element.ElementType.IsInputElement()) return false;
            // With grouping on, only radio buttons carrying RadioButtonsInfo are kept, so a radio
            // group yields schema entries only for its group-bearing elements.
            if (settings.EnableGroups && element.ElementType == UIElementType.RadioButton && element.RadioButtonsInfo == null)
                return false;
            // With grouping on, a date group made of several fields contributes only its reference
            // element, and GetSchemaElementDateFormat then reads the group's format for it.
            if (settings.EnableGroups && element.DateTimeGroupInfo != null && !element.IsDateGroupRefElement)
                return false;
            return true;
        }

        /// <summary>
        /// For each relation whose target may take a new anchor, picks the first candidate from
        /// GetAnchorsByScore and attaches it to the target, changing the target and the anchor
        /// element in place.
        /// </summary>
        private static void CollectAnchorsFromRelations(IEnumerable<DOMRelation> relations, DOMExtractorConfig config)
        {
            relations.ForEach(r =>
            {
                if (r.Target == null)
                {
                    return;
                }

                // Targets that already have an anchor keep it, except checkboxes labelled with a
                // listed yes/no text.
                if (!CanUseRelationAnchor(r.Target.Anchor, config, r.Target.ElementType))
                {
                    return;
                }

                var newAnchor = r.GetAnchorsByScore().FirstOrDefault();
                if (newAnchor?.DOMElement == null)
                {
                    return;
                }

                // If the best candidate is the target itself, its Anchor is left unchanged and the
                // DOM placeholder becomes its TextAnchor instead.
                if (ReferenceEquals(newAnchor, r.Target))
                {
                    r.Target.TextAnchor = r.Target.DOMElement.Placeholder;
                }
                else
                {
                    // The chosen anchor element is flagged as used, and AnchorType records that
                    // the label came from relations.
                    newAnchor.DOMElement.IsUsedAsAnchor = true;
                    r.Target.Anchor = newAnchor;
                    r.Target.AnchorType = AutoAnchorType.Relations;
                }
            });
        }

        /// <summary>
        /// Returns true when there is no anchor yet, or for a checkbox whose lowercased anchor text
        /// is in config.CheckboxData.YesNoLabel; any other existing anchor is kept.
        /// </summary>
        private static bool CanUseRelationAnchor(RawUiNodeElement anchor, DOMExtractorConfig config, UIElementType elementType)
        {
            if (anchor == null) return true;

            if (elementType == UIElementType.Checkbox)
            {
                if (config.CheckboxData.YesNoLabel.Contains(anchor.Text?.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Detection precedence is file input, text node, content-editable, icon hash, DOM
        /// features, and finally the tag/type mapping; only the DOM-features branch reports
        /// ElementTypeSource.DOMFeatures.
        /// </summary>
        private static bool TryGetElementTypeByDOM(WebElementData el, AnalysisRequest request, out UIElementType elType, out ElementTypeSource elTypeSource)
        {
            elTypeSource = ElementTypeSource.DOM;
            elType = UIElementType.Unknown;
            // File inputs return false with Unknown, so FillElementTypeByDOM leaves whatever type
            // the element already had.
            if (el.IsInputFile())
            {
                return false;
            }
            
            if (el.IsTextNode)
            {
                elType = UIElementType.TextNode;
                return true;
            }
            
            if (el.IsContentEditable)
            {
                elType = UIElementType.Input;
                return true;
            }
            
            if (!string.IsNullOrWhiteSpace(el.IconHash))
            {
                elType = UIElementType.Icon;
                return true;
            }
            
            // Try DOM features for more specific types
            if (TryGetElementTypeByDOMFeatures(el, request, out elType))
            {
                elTypeSource = ElementTypeSource.DOMFeatures;
                return true;
            }
            
            // this should return types as before, with simpler detection based on tag and role
            elType = UiRole.GetWebUIElementType(el.Tag, el.Type);
            if (elType != UIElementType.Unknown)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Button detection runs only when EnableFullExtraction is set, and it takes precedence
        /// over the ARIA role checks.
        /// </summary>
        private static bool TryGetElementTypeByDOMFeatures(WebElementData el, AnalysisRequest request, out UIElementType elType)
        {
            elType = UIElementType.Unknown;
            if (request.EnableFullExtraction && IsButtonElementTypeByDOMFeatures(el))
            {
                elType = UIElementType.Button;
                return true;
            }
            
            // Use DOM features to determine element type
            var features = el.GetFeatures();
            // These role literals are matched case-sensitively, unlike the button role check,
            // which lowercases the role first.
            switch (el.AriaRole)
            {
                case "combobox" when el.IsInputByTag():
                    elType = UIElementType.ComboBox;
                    return true;
                case "radio" when features.HasFlag(DOMFeatures.Checkable):
                    elType = UIElementType.RadioButton;
                    return true;
                // Both "checkbox" and "switch" roles map to Checkbox, but only when the element is
                // checkable; otherwise detection falls through to the tag/type mapping.
                case "checkbox" or "switch" when features.HasFlag(DOMFeatures.Checkable):
                    elType = UIElementType.Checkbox;
                    return true;
            }
            return false;
        }
        

        /// <summary>
        /// Focusable links and focusable elements with role "button" in any letter case count as
        /// buttons.
        /// </summary>
        private static bool IsButtonElementTypeByDOMFeatures(WebElementData el)
        {
            var features = el.GetFeatures();
            if (el.IsLinkByTag() && features.HasFlag(DOMFeatures.Focusable))
            {
                return true;
            }

            if (el.AriaRole?.ToLowerInvariant() == "button" && features.HasFlag(DOMFeatures.Focusable))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// data.Attributes is read by the same index as attributesToCollect. For example, with
        /// ["tag","id","name"], tag comes from data.Tag, id from Attributes[1] and name from
        /// Attributes[2], while Attributes[0] is not read. The names "tag" and "type" are matched
        /// case-insensitively and always stored under their lowercase keys.
        /// </summary>
        private static void FillAttributes(RawUiNodeElement info, WebElementData data, string[] attributesToCollect)
        {
            if (attributesToCollect == null || data.Attributes == null) return;
            for (int i = 0; i < attributesToCollect.Length; i++)
            {
                if ("tag".Equals(attributesToCollect[i], StringComparison.OrdinalIgnoreCase))
                {
                    info.AddAttribute("tag", data.Tag);
                }
                else if ("type".Equals(attributesToCollect[i], StringComparison.OrdinalIgnoreCase))
                {
                    info.AddAttribute("type", data.Type);
                }
                else
                {
                    info.AddAttribute(attributesToCollect[i], data.Attributes[i]);
                }
            }
        }

        /// <summary>
        /// Input elements are ordered first, so their ancestor chains are grouped before those of
        /// text-only elements. For each element not yet claimed, every ancestor from the nearest
        /// upward is tried as a container. The walk stops at a null parent id or a parent that is
        /// missing from the cache.
        /// </summary>
        private static void FillRelevantContainers(DOMCache cache, AnalysisRequest request)
        {
            foreach (var el in cache.Elements
                         .Where(e => IsRelevantElement(e, request) || e.IsValidTextElement())
                         .OrderBy(e => e.IsInputElement()? 0 : 1))
            {
                if (el.IsUsedByContainer) continue;
                var parent = el.ParentElementExtractionId;
                while (parent != null && cache.ElementsByExtractionId.TryGetValue(parent, out var p))
                {
                    FillRelevantContainers(cache, p, null, request);
                    parent = p.ParentElementExtractionId;
                }
            }
        }

        /// <summary>
        /// Collects the unclaimed children of root that are relevant, text or containers. Other
        /// children are recursed into with groupChildren as their overflow list, so matching
        /// descendants that the child could not claim rise to this level.
        /// </summary>
        private static void FillRelevantContainers(DOMCache cache, WebElementData root, List<WebElementData> unusedElements, AnalysisRequest request)
        {
            if (root.IsUsedByContainer || root.ElementType == UIElementType.Container) return;
            if (!cache.ElementsByParentExtractionId.TryGetValue(root.ElementExtractionId, out var children)) return;
            List<WebElementData> groupChildren = new();
            foreach (var child in children.Where(ch => !ch.IsUsedByContainer))
            {
                if (IsRelevantElement(child, request) || child.IsValidTextElement() || child.ElementType == UIElementType.Container)
                {
                    groupChildren.Add(child);
                    continue;
                }
                // A child that became a Container during this recursion is added as a group member
                // like the other matching children.
                FillRelevantContainers(cache, child, groupChildren, request);
                if (child.ElementType == UIElementType.Container)
                {
                    groupChildren.Add(child);
                }
            }

            // Root groups if any relevant or text child lies within it at the 0.9 ratio, or if at
            // least two container children do, or if its role marks a group.
            var group = groupChildren.Any(e => root.Contains(e, 0.9) && (IsRelevantElement(e, request) || e.IsValidTextElement()));
            if (!group) group = groupChildren.Count(e => e.ElementType == UIElementType.Container && root.Contains(e, 0.9)) >= 2;
            if (!group) group = root.IsGroupByRole();
            
            // A root that is itself relevant or text keeps its type even when it groups, yet its
            // children are still marked as claimed below.
            if (group && !root.IsValidTextElement() && !IsRelevantElement(root, request))
            {
                root.ElementType = UIElementType.Container;
                root.ElementTypeSource = ElementTypeSource.DOM;
            }

            // Members within the grouping root are marked IsUsedByContainer; the rest go to the
            // caller's list, and the top-level call passes null, so they are dropped there.
            foreach (var e in groupChildren)
            {
                if (group && root.Contains(e, 0.9))
                {
                    e.IsUsedByContainer = true;
                }
                else
                {
                    unusedElements?.Add(e);
                }
            }
        }
        
        /// <summary>
        /// Works in two passes, smallest container first. Example with elements A and B, container
        /// C1 holding A, C2 holding B, and C3 holding everything: pass one lets C1 and C2 claim A
        /// and B, so C3 finds nothing left. Pass two keeps C3 because it holds both C1 and C2.
        /// </summary>
        private static List<DOMRawUiNodeElement> FilterContainersByGeometry(IEnumerable<DOMRawUiNodeElement> inputContainers, IEnumerable<DOMRawUiNodeElement> extractedElements)
        {
            var extractedElementsList = extractedElements.ToList();
            var containersList = inputContainers.ToList();
            var relevantContainers = new List<DOMRawUiNodeElement>();
            var containers = containersList.OrderBy(c => c.Area.Area()).ToArray();
            for (var i = 0; i < containers.Length; i++)
            {
                var container = containers[i];
                var contained = extractedElementsList
                    .Where(e => container.Area.Contains(e.Area, 0.9)).ToArray();
                if (contained.Length == 0) continue;
                relevantContainers.Add(container);
                container.ElementType = UIElementType.Container;
                // Removing claimed elements keeps larger containers from counting the same
                // elements again.
                extractedElementsList.RemoveAll(e => contained.Contains(e));
                containersList.Remove(container);
            }

            var filteredContainers = relevantContainers.ToList();
            containers = containersList.OrderBy(c => c.Area.Area()).ToArray();
            for (var i = 0; i < containers.Length; i++)
            {
                var container = containers[i];
                // Only containers kept in pass one are tested here; containers kept in this pass
                // are not added to filteredContainers, so they never count toward a larger one.
                var contained = filteredContainers
                    .Where(e => !ReferenceEquals(e, container) && container.Area.Contains(e.Area, 0.9)).ToArray();
                if (contained.Length < 2)
                {
                    containersList.Remove(container);
                    continue;
                }
                relevantContainers.Add(container);
                container.ElementType = UIElementType.Container;
                filteredContainers.RemoveAll(e => contained.Contains(e));
                containersList.Remove(container);
            }

            return relevantContainers;
        }

        /// <summary>
        /// Fetches positions and extractor ids for all descendants in bulk, then attaches each node
        /// and its region to the cached element with the matching extraction id.
        /// </summary>
        private async Task FillAbsoluteRegionAsync(DOMCache cache, IReadOnlyCollection<IUiNodeX> descendants)
        {
            var regionByNode = await _driverService.GetBulkPositionAsync(descendants, includeShadowDom: true);
            var idByNode = await _driverService.GetAttributeAsync<string>(descendants, UiNodeAttribute.DomExtractor);
            foreach ((var uiNodeX, var region) in regionByNode)
            {
                if (region.Width <= 0 || region.Height <= 0) continue; // Ignore empty areas so as to not spoil the IndexOfElementAt when checking for intersection
                
                if (!idByNode.TryGetValue(uiNodeX, out var id))
                {
                    continue;
                } 
                // Keeps the text after the last underscore, so "a_b_42" becomes "42"; an id with
                // no underscore is used whole because LastIndexOf returns -1.
                id = id[(id.LastIndexOf('_') + 1)..];
                
                if (!cache.ElementsByExtractionId.TryGetValue(id, out var element))
                {
                    continue;
                }
                element.AbsoluteRegion = region;
                element.Node = uiNodeX;
            }
        }
        
        /// <summary>
        /// Text nodes are skipped unless their parent already has a Node. That Node is set by
        /// FillAbsoluteRegionAsync, which also provides the parent's AbsoluteRegion.
        /// </summary>
        private void FillAbsolutePositionForTextNodes(DOMCache cache)
        {
            var textNodes = cache.Elements.Where(f => f.IsTextNode);
            foreach (var textNode in textNodes)
            {
                if (!cache.TryGetParent(textNode, out var parent) || parent.Node == null)
                {
                    continue;
                }

                if (!TryGetTextNodePosition(textNode, parent, out var node, out var region))
                {
                    continue;
                }

                textNode.Node = node;
                textNode.AbsoluteRegion = region;
            }
        }

        private bool TryGetTextNodePosition(WebElementData element, WebElementData parent, out IUiNodeX node, out Rectangle absoluteRegion)
        {
            node = null;
            absoluteRegion = Rectangle.Empty;
            if (!element.TryGetTextNodeRelativePosition(out var relativeRegion))
            {
                return false;
            }

            node = GetUiNodeXFromRegion(parent.Node, relativeRegion);
            // The text node's region is stored relative to its parent, so it is shifted by the
            // parent's absolute location.
            absoluteRegion = relativeRegion.OffsetWith(parent.AbsoluteRegion.Location);
            return true;
        }

        /// <summary>
        /// DOM detection runs first; afterwards any element that is not relevant but has valid text
        /// becomes a TextNode, overriding the type just detected.
        /// </summary>
        private static void FillElementTypeByDOM(DOMCache cache, AnalysisRequest request)
        {
            cache.Elements.ForEach(e =>
            {
                if (TryGetElementTypeByDOM(e, request, out var elType, out var source))
                {
                    e.ElementType = elType;
                    e.ElementTypeSource = source;    
                }
                
                //set the node as Text if it's not used for UiPath semantic activities and it has a valid text 
                if (!IsRelevantElement(e, request) && e.HasValidText())
                {
                    e.ElementType = UIElementType.TextNode;
                    e.ElementTypeSource = ElementTypeSource.DOM;
                }
            });
        }

        #endregion
    }
}
