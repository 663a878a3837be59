/*
 * Collapses individual radio buttons in a DOM tree into radio groups, storing the group data on
 * one radio element per group. CollectRadioButtonGroups walks the radio nodes in descending name
 * order. It first tries to group radios that share a name under a common parent. Otherwise it uses
 * the nearest ancestor holding several radio siblings. TryGetRadioGroup builds items from each
 * radio's label and resolves a group label through the injected IDOMGroupAutoAnchor, with text
 * fallbacks. CreateRadioGroup writes the result onto the starting radio and marks the grouped
 * radios processed so later iterations skip them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services
{
    internal class DOMExtractorRadioService : IDOMExtractorRadioService
    {
        private readonly IDOMGroupAutoAnchor _domGroupAutoAnchor;

        public DOMExtractorRadioService(IDOMGroupAutoAnchor domGroupAutoAnchor)
        {
            _domGroupAutoAnchor = domGroupAutoAnchor;
        }

        public void CollectRadioButtonGroups(DOMTree tree)
        {
            // Radios already placed in a group. This set is used to skip start nodes and to
            // exclude candidates in both grouping strategies.
            var processed = new HashSet<DOMTreeNode>();
            // Descending name order keeps same-name radios next to each other. Null and empty
            // names sort after all non-empty ones.
            var radioNodes = tree.GetNodes()
                                 .Where(f => f.Element.ElementType == UIElementType.RadioButton)
                                 .OrderByDescending(f => f.Element.DOMElement.Name)
                                 .ToArray();
            foreach (var radioNode in radioNodes)
            {
                if (processed.Contains(radioNode))
                {
                    continue;
                }
                
                // Name-based grouping is tried first. Position-based grouping runs only when the
                // radio has no name or its name group cannot be formed: fewer than two members, no
                // common parent, or fewer than two labelled items.
                if (TryGetRadioName(radioNode, out var name) && TryGetRadioGroupByName(name, radioNodes.Where(n => !processed.Contains(n)).ToArray(), out var group))
                {
                    CreateRadioGroup(radioNode, group, processed);
                }
                else if (TryGetRadioGroupByPosition(radioNode, processed, out group))
                {
                    CreateRadioGroup(radioNode, group, processed);
                }
            }
        }

        /// <summary>
        /// Requires at least two not-yet-processed radios with exactly this name, plus a common
        /// parent in the tree.
        /// </summary>
        private bool TryGetRadioGroupByName(string name, DOMTreeNode[] radioNodes, out DOMExtractorRadioGroup group)
        {
            group = null;
            
            var nodes = GetRadioButtonsByName(name, radioNodes).ToArray();
            if (nodes.Length < 2)
            {
                return false;
            }
                    
            if (!nodes.TryFindCommonParent(out var parent))
            {
                return false;
            }
                    
            return TryGetRadioGroup(nodes, parent, out group);
        }

        /// <summary>
        /// Climbs from the radio's parent toward the root, stopping at the first ancestor whose
        /// flat non-container children include more than one radio. The root itself is never used.
        /// The climb is abandoned once an ancestor holds an already processed radio. Example: a
        /// radio alone in its div whose grandparent holds three radios is grouped with all three
        /// under that grandparent.
        /// </summary>
        private bool TryGetRadioGroupByPosition(DOMTreeNode radioNode, HashSet<DOMTreeNode> processed, out DOMExtractorRadioGroup group)
        {
            group = null;
            
            var parent = radioNode.GetParent();
            DOMTreeNode commonParent = null;
            DOMTreeNode[] radioSiblings = null;
            while (!parent.IsRoot)
            {
                var siblings = parent.GetFlatNonContainerChildren()
                                     .Where(f => f.Element.ElementType == UIElementType.RadioButton)
                                     .ToArray();
                if (siblings.Any(processed.Contains))
                {
                    break;
                }

                if (siblings.Length > 1)
                {
                    commonParent = parent;
                    radioSiblings = siblings;
                    break;
                }

                parent = parent.GetParent();
            }

            if (commonParent == null || radioSiblings.IsNullOrEmpty())
            {
                return false;
            }

            return TryGetRadioGroup(radioSiblings, commonParent, out group);
        }
        
        /// <summary>
        /// Each radio's label is its Anchor element if one is set, else the radio itself. If that
        /// text is blank, TextAnchor is used instead. Radios with no label text at all are left
        /// out, and fewer than two labelled radios means no group.
        /// </summary>
        private bool TryGetRadioGroup(DOMTreeNode[] radioNodes, DOMTreeNode parent, out DOMExtractorRadioGroup group)
        {
            group = null;

            var items = new List<RadioItemInfo>(radioNodes.Length);
            var radioItems = new List<DOMTreeNode>();
            foreach (var node in radioNodes)
            {
                var labelNode = node.Element;
                if (node.Element.Anchor is { } anchor)
                {
                    labelNode = (DOMRawUiNodeElement)anchor;
                }

                var itemLabelText = labelNode?.Text;
                if (string.IsNullOrWhiteSpace(itemLabelText))
                {
                    itemLabelText = node.Element.TextAnchor;
                }

                if (string.IsNullOrWhiteSpace(itemLabelText))
                {
                    continue;
                }
                
                radioItems.Add(node);
                items.Add(new RadioItemInfo
                          {
                              LabelText = itemLabelText,
                              IsSelected = node.Element.DOMElement.IsSelected,
                              LabelNode = labelNode?.Node,
                              LabelDriverArea = labelNode?.Area,
                              RadioNode = node.Element.Node,
                              RadioDriverArea = node.Element.Area
                          });
            }

            if (items.Count < 2)
            {
                return false;
            }

            // The combined area of all items serves both as the region for the group label search
            // and as the group's own area.
            var radioArea = items.GetRadioArea();
            var groupParent = parent;
            // A non-root parent is widened to an enclosing ancestor with the group role, when one
            // exists, before the label search.
            if (groupParent.IsRoot == false)
            {
                if (groupParent.TryFindParent(n => n.Element.DOMElement.IsGroupByRole(), out var containerGroup))
                {
                    groupParent = containerGroup;
                }
            }

            var labelAnchor = _domGroupAutoAnchor.GetGroupAutoAnchor(groupParent, radioArea);
            if (labelAnchor != null)
            {
                labelAnchor.DOMElement.IsUsedAsAnchor = true;
            }

            // The group label falls back in order: the found anchor's text, then the group
            // parent's own auto-anchor text, then the item labels joined with "/", e.g. "Yes/No".
            var labelText = labelAnchor?.Text;
            if (string.IsNullOrWhiteSpace(labelText))
            {
                if (groupParent?.Element != null)
                {
                    if (!string.IsNullOrWhiteSpace(groupParent.Element.DOMElement.AutoAnchor?.Text))
                    {
                        labelText = groupParent.Element.DOMElement.AutoAnchor.Text;
                    }
                }   
            }

            if (string.IsNullOrWhiteSpace(labelText))
            {
                labelText = string.Join("/", items.Select(f => f.LabelText));
            }
            
            group = new DOMExtractorRadioGroup
                    {
                        Info = new RadioButtonGroupInfo(labelAnchor?.Node,
                                                        labelText,
                                                        labelAnchor?.Area,
                                                        items),
                        Label = labelAnchor,
                        Area = radioArea,
                        Items = radioItems.ToArray()
                    };
                    
            return true;
        }
        
        /// <summary>
        /// Turns the starting radio's element into the group element by replacing its radio info,
        /// area, node, text and anchor. A null element leaves everything unchanged, including the
        /// processed set.
        /// </summary>
        private static void CreateRadioGroup(DOMTreeNode radioNode, DOMExtractorRadioGroup group, HashSet<DOMTreeNode> processed)
        {
            var groupDomElement = radioNode.Element;
            if (groupDomElement == null)
            {
                return;
            }
            
            groupDomElement.RadioButtonsInfo = group.Info;
            groupDomElement.Area = group.Area;
            // Node points to the selected radio, or to the first item's radio when none is
            // selected. Example: in a Yes/No group with No selected, Node is No's radio and Text
            // is "No". With nothing selected, Text is empty.
            if (group.Info.SelectedItem?.RadioNode is { } radioNodeX)
            {
                groupDomElement.Node = radioNodeX;
            }
            else if (group.Info.Items.FirstOrDefault()?.RadioNode is { } firstRadioNodeX)
            {
                groupDomElement.Node = firstRadioNodeX;
            }
            
            groupDomElement.Text = group.Info.SelectedItem?.LabelText ?? string.Empty;

            groupDomElement.Anchor = group.Label;
            if (groupDomElement.Anchor != null)
            {
                groupDomElement.AnchorType = AutoAnchorType.DOM;
            }

            // TextAnchor receives the group label only when no anchor element was found; otherwise
            // it keeps its previous value.
            if (groupDomElement.Anchor == null)
            {
                groupDomElement.TextAnchor = group.Info.GroupLabelText;
            }
            
            groupDomElement.Value = null;
            // Only the labelled radios collected in Items are marked processed. Unlabelled radios
            // with the same name stay eligible for later iterations.
            group.Items.ForEach(f => processed.Add(f));
        }
        
        private static IEnumerable<DOMTreeNode> GetRadioButtonsByName(string name, IEnumerable<DOMTreeNode> radioNodes)
        {
            foreach (var node in radioNodes)
            {
                if (TryGetRadioName(node, out var radioName) && radioName == name)
                {
                    yield return node;
                }
            }
        }
        
        /// <summary>
        /// Names that are null, empty or whitespace count as no name.
        /// </summary>
        private static bool TryGetRadioName(DOMTreeNode node, out string name)
        {
            name = node.Element.DOMElement.Name;
            return !string.IsNullOrWhiteSpace(name);
        }

        /// <summary>
        /// Intermediate result of TryGetRadioGroup. Items holds the labelled radio nodes, added in
        /// the same order as the items passed into Info.
        /// </summary>
        private class DOMExtractorRadioGroup
        {
            public RadioButtonGroupInfo Info { get; set; }
            public Rectangle Area { get; set; }
            public DOMRawUiNodeElement Label { get; set; }
            public DOMTreeNode[] Items { get; set; }
        }
    }
}
