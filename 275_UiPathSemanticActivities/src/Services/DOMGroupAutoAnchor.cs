/*
 * Chooses a text element to anchor a group of inputs, given the group's parent node and screen
 * area. A group-by-role parent that already has an anchor keeps it. Otherwise candidate texts are
 * gathered while climbing from the parent, until an ancestor adds a new input or holds too many
 * texts. Candidates are tried by tag, label first and then legend, before falling back to their
 * geometry relative to the parent's area.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Anchor2;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services
{
    internal class DOMGroupAutoAnchor : IDOMGroupAutoAnchor
    {
        /// <summary>
        /// A null or root parent yields null.
        /// </summary>
        public DOMRawUiNodeElement GetGroupAutoAnchor(DOMTreeNode parent, Rectangle area)
        {
            if (parent == null || parent.IsRoot)
            {
                return null;
            }

            if (parent.Element.DOMElement.IsGroupByRole())
            {
                if (parent.Element.Anchor is DOMRawUiNodeElement anchor)
                {
                    return anchor;
                }
            }

            // These are the inputs directly under the group. An ancestor that holds any other
            // input belongs to a wider form, so the climb stops there.
            var initialInputElements = new HashSet<DOMTreeNode>(parent.GetFlatNonContainerChildren().Where(f => f.Element.IsInput()));
            // Maps each candidate to how many levels above the parent it was found, with 0 meaning
            // the parent itself.
            var candidates = new Dictionary<DOMTreeNode, int>();
            var tree = parent;
            var distance = 0;
            while (!tree.IsRoot)
            {
                var branchChildren = tree.GetFlatNonContainerChildren();
                if (!ReferenceEquals(tree, parent) && branchChildren.Where(f => f.Element.IsInput()).Any(f => !initialInputElements.Contains(f)))
                {
                    break;
                }

                // Texts already recorded at a lower level are skipped, so each text keeps its
                // smallest distance.
                var texts = branchChildren.Where(f => !candidates.ContainsKey(f) && IsValidLabelCandidate(f, area)).ToArray();
                // If a level has more than five new texts, the climb stops and adds none of them.
                // For example, a level with six texts contributes nothing.
                if (texts.Length > 5)
                {
                    break;
                }

                var currentDistance = distance;
                texts.ForEach(text => candidates.Add(text, currentDistance));
                tree = tree.GetParent();
                distance++;
            }

            var orderedCandidates = candidates.Select(f => f.Key).ToArray();
            var label = orderedCandidates.FirstOrDefault(f => f.Element.DOMElement.IsLabelByTag());
            if (label != null)
            {
                return label.Element;
            }

            var legend = orderedCandidates.FirstOrDefault(f => f.Element.DOMElement.IsLegendByTag());
            if (legend != null)
            {
                return legend.Element;
            }

            var geometricalLabel = GetGeometricalLabel(candidates, parent, area);
            return geometricalLabel;
        }

        private static bool IsValidLabelCandidate(DOMTreeNode label, Rectangle radioArea)
        {
            // Already usedanchor
            if (label.Element.DOMElement.IsUsedAsAnchor)
            {
                return false;
            }

            // Is inside the radio group area
            if (radioArea.Contains(label.Element.Area))
            {
                return false;
            }

            // Valid label text
            if (!label.Element.DOMElement.HasValidText())
            {
                return false;
            }

            // Already used text inside the parent
            var parentTag = label.GetParent();
            // A missing parent leaves importText null, so the text stays a candidate.
            var importText = parentTag?.Element.DOMElement.HasValidText();
            if (importText != null && importText.Value)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Texts above or below the parent's area win outright, taking the first in OrderByRow
        /// order. Otherwise the nearest text by Distance that passes
        /// IsValidGeometricalLabelCandidate is chosen. Distances are measured from the parent's
        /// area, while the area argument is used only in that check.
        /// </summary>
        private static DOMRawUiNodeElement GetGeometricalLabel(IDictionary<DOMTreeNode, int> texts, DOMTreeNode parent, Rectangle area)
        {
            var textsList = new List<(DOMTreeNode text, double distance, bool isLabelOrLegend)>();
            foreach (var text in texts.Select(f => f.Key))
            {
                var relationData = parent.Element.Area.GetElementRelationData(text.Element.Area);
                textsList.Add((text, relationData.Distance, relationData.AlignmentType == RelationAlignmentType.Above || relationData.AlignmentType == RelationAlignmentType.Below));
            }

            var arrayRelation = textsList.Where(f => f.isLabelOrLegend).ToArray();
            if (arrayRelation.Length != 0)
            {
                return arrayRelation
                       .OrderByRow(f => f.text.Element.Area)
                       .FirstOrDefault().text.Element;
            }

            // If no text passes, MinByOrDefault gives the default tuple, whose text is null, so
            // the method returns null.
            var sorted = textsList.Where(f => IsValidGeometricalLabelCandidate(f.text, area, texts[f.text])).MinByOrDefault(f => f.distance).text?.Element;
            return sorted;
        }

        /// <summary>
        /// A text passes if it has at most 120 characters and starts above the area's bottom and
        /// left of its right edge, so it is not wholly below or to the right. It must also have
        /// been found at the parent level or one level up.
        /// </summary>
        private static bool IsValidGeometricalLabelCandidate(DOMTreeNode label, Rectangle radiosArea, int hierarchyDistance)
        {
            if (label.Element.Text.Length > 120)
            {
                return false;
            }

            if (label.Element.Area.Top >= radiosArea.Bottom || label.Element.Area.Left >= radiosArea.Right)
            {
                return false;
            }

            if (hierarchyDistance > 1)
            {
                return false;
            }

            return true;
        }
    }
}
