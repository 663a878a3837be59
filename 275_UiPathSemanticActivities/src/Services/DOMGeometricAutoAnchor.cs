/*
 * Picks a nearby text node to serve as the anchor for input elements in a DOM tree, judged by
 * region containment, alignment and tree position. SetAutoAnchors visits each input that has no
 * anchor and no anchor text, and takes the first non-null result from four strategies tried in
 * fixed order: a text enclosing the input, a single aligned text in a one-input subtree, the
 * closest aligned text in a wider subtree, and a label shared by several inputs. Each chosen text
 * is flagged IsUsedAsAnchor, and the strategies skip flagged texts, so inputs visited earlier
 * claim labels first. A map that lives for one SetAutoAnchors call lets a label serve several
 * sibling inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Anchor2;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services
{
    internal class DOMGeometricAutoAnchor : IDOMGeometricAutoAnchor
    {
        public void SetAutoAnchors(DOMTree tree)
        {
            var labelsMultiUsage = new Dictionary<DOMTreeNode, List<DOMTreeNode>>();
            // This filter is evaluated lazily inside the loop. Inputs that already have an Anchor
            // or a non-blank TextAnchor are left untouched.
            var inputElements = tree.GetNodes().Where(x => x.Element.IsInput() && x.Element.Anchor == null && x.Element.TextAnchor.IsNullOrWhiteSpace());

            foreach (var node in inputElements)
            {
                // FirstOrDefault stops the iterator at the first non-null result. Later
                // strategies, including the one that writes to labelsMultiUsage, run only when the
                // earlier ones find nothing.
                var anchor = GetAutoAnchorInternal(node, labelsMultiUsage).FirstOrDefault(x => x != null);
                if (anchor != null)
                {
                    node.Element.Anchor = anchor.Element;
                    node.Element.AnchorType = AutoAnchorType.Geometric;
                    // This flag is what makes the strategies skip the text for inputs handled
                    // after this one.
                    anchor.Element.DOMElement.IsUsedAsAnchor = true;
                }
            }
        }

        /// <summary>
        /// Looks up an anchor for one node without changing anything. With no usage map, the
        /// shared-label strategy returns null, and no text is flagged as used.
        /// </summary>
        public DOMTreeNode GetAutoAnchor(DOMTreeNode node)
        {
            return node == null ? null : GetAutoAnchorInternal(node, null).FirstOrDefault(x => x != null);
        }

        private static IEnumerable<DOMTreeNode> GetAutoAnchorInternal(DOMTreeNode root, Dictionary<DOMTreeNode, List<DOMTreeNode>> labelsMultiUsage)
        {
            yield return TryGetByContained(root);
            yield return TryGetByAlignmentSingleInput(root);
            yield return TryGetByAlignmentClosest(root);
            yield return TryGetByMultiInputToSameLabel(root, labelsMultiUsage);
        }

        /// <summary>
        /// Searches the flat non-container children of the input's parent. If the parent has only
        /// one such child, it searches the grandparent's children instead, and returns null when
        /// there is no grandparent. Any other input in that set makes the match ambiguous, so it
        /// also returns null.
        /// </summary>
        private static DOMTreeNode TryGetByContained(DOMTreeNode node)
        {
            var parent = node.GetParent()?.GetFlatNonContainerChildren();
            if (parent == null)
            {
                return null;
            }

            if (parent.Length == 1)
            {
                parent = node.GetParent()?.GetParent()?.GetFlatNonContainerChildren();
            }
            if (parent == null || parent.Any(e => e.Element.IsInput() && !ReferenceEquals(e, node)))
            {
                return null;
            }

            return parent.Where(e => e.Element.IsText() && IsValidContainedText(e, node)).SingleOrDefaultSafe();
        }

        /// <summary>
        /// By default the text's absolute region must enclose the input's region. Clickable text
        /// and links also accept the reverse case, where their own region encloses the text.
        /// </summary>
        private static bool IsValidContainedText(DOMTreeNode text, DOMTreeNode element)
        {
            switch (element.Element.ElementType)
            {
                case UIElementType.ClickableText:
                case UIElementType.Link:
                    return text.Element.DOMElement.AbsoluteRegion.Contains(element.Element.DOMElement.AbsoluteRegion)
                           || element.Element.DOMElement.AbsoluteRegion.Contains(text.Element.DOMElement.AbsoluteRegion);
                default:
                    return text.Element.DOMElement.AbsoluteRegion.Contains(element.Element.DOMElement.AbsoluteRegion);
            }
        }

        /// <summary>
        /// Uses the highest ancestor whose children still hold at most one input, so any text found
        /// there can only belong to this input. An unused label-tag text is returned first.
        /// Otherwise checkboxes, toggles and radios take the text above or below them, and links
        /// and clickable text take the text that lies Inside. Other input types get an anchor here
        /// only through a label tag.
        /// </summary>
        private static DOMTreeNode TryGetByAlignmentSingleInput(DOMTreeNode node)
        {
            var siblings = GetChildrenWhileSingleInput(node);
            if (siblings == null)
            {
                return null;
            }

            var textElements = siblings.Where(e => e.Element.IsText()).ToArray();
            if (textElements.Length == 0)
            {
                return null;
            }

            var label = textElements.Where(e => e.Element.DOMElement.IsLabelByTag()).SingleOrDefaultSafe();

            if (label != null && !label.Element.DOMElement.IsUsedAsAnchor)
            {
                return label;
            }

            // Texts already used as anchors, and texts inside an input element, are dropped before
            // their relation to the input's area is computed.
            var relationsData = textElements.Where(e => !e.Element.DOMElement.IsUsedAsAnchor && e.Element.DOMElement.ContainedByInputElement == null).Select(e => new { Text = e, Relation = node.Element.Area.GetElementRelationData(e.Element.Area) }).ToArray();
            switch (node.Element.DOMElement.ElementType)
            {
                case UIElementType.Toggle:
                case UIElementType.Checkbox:
                case UIElementType.Radio:
                    var vertical = relationsData.Where(a => a.Relation.AlignmentType == RelationAlignmentType.Above || a.Relation.AlignmentType == RelationAlignmentType.Below).SingleOrDefaultSafe();
                    if (vertical != null)
                    {
                        return vertical.Text;
                    }

                    break;
            }

            switch (node.Element.DOMElement.ElementType)
            {
                case UIElementType.Link:
                case UIElementType.ClickableText:
                    var horizontal = relationsData.Where(a => a.Relation.AlignmentType == RelationAlignmentType.Inside).SingleOrDefaultSafe();
                    if (horizontal != null)
                    {
                        return horizontal.Text;
                    }

                    break;
            }

            return null;
        }

        /// <summary>
        /// Works like TryGetByAlignmentSingleInput, but over a subtree that may hold several
        /// inputs. Instead of needing a single match, it takes the match with the smallest
        /// Distance. Label tags get no priority here, and links fall back to the closest text Above
        /// when no text lies Inside.
        /// </summary>
        private static DOMTreeNode TryGetByAlignmentClosest(DOMTreeNode node)
        {
            var siblings = GetChildrenWhileSingleInput(node, true);
            if (siblings == null)
            {
                return null;
            }

            var textElements = siblings.Where(e => e.Element.IsText()).ToArray();
            if (textElements.Length == 0)
            {
                return null;
            }

            var relationsData = textElements.Where(e => !e.Element.DOMElement.IsUsedAsAnchor && e.Element.DOMElement.ContainedByInputElement == null).Select(e => new { Anchor = e, Relation = node.Element.Area.GetElementRelationData(e.Element.Area) }).ToArray();
            switch (node.Element.DOMElement.ElementType)
            {
                case UIElementType.Toggle:
                case UIElementType.Checkbox:
                case UIElementType.Radio:
                    var vertical = relationsData.Where(a => a.Relation.AlignmentType == RelationAlignmentType.Above || a.Relation.AlignmentType == RelationAlignmentType.Below).MinByOrDefault(a => a.Relation.Distance);
                    if (vertical != null)
                    {
                        return vertical.Anchor;
                    }

                    break;
            }

            switch (node.Element.DOMElement.ElementType)
            {
                case UIElementType.Link:
                case UIElementType.ClickableText:
                    var horizontal = relationsData.Where(a => a.Relation.AlignmentType == RelationAlignmentType.Inside).MinByOrDefault(a => a.Relation.Distance);
                    if (horizontal != null)
                    {
                        return horizontal.Anchor;
                    }

                    horizontal = relationsData.Where(a => a.Relation.AlignmentType == RelationAlignmentType.Above).MinByOrDefault(a => a.Relation.Distance);
                    if (horizontal != null)
                    {
                        return horizontal.Anchor;
                    }

                    break;
            }

            return null;
        }

        // Used in the cases of labels for radio buttons that are inside a <div> with the radios. E.g.
        // with Label1InputsDiv -> [<span> Label 1<span>, <input Id='id1'>]
        // and  Label2InputsDiv -> [<span> Label 2<span>, <input Id='id2'>]
        private static DOMTreeNode TryGetByMultiInputToSameLabel(DOMTreeNode node, IDictionary<DOMTreeNode, List<DOMTreeNode>> labelsMultiUsage)
        {
            // Only SetAutoAnchors passes a map, so single-node lookups skip this strategy.
            if (labelsMultiUsage == null)
            {
                return null;
            }

            var siblings = GetChildrenWhileSingleInput(node, true);
            if (siblings == null)
            {
                return null;
            }

            var label = siblings.Where(e => e.Element.IsText() && e.Element.DOMElement.IsLabelByTag()).SingleOrDefaultSafe();
            if (label != null)
            {
                // A label already flagged as an anchor is accepted only if this input is in its
                // recorded list. For example, if inputs A, B and C were siblings when A claimed
                // the label, B and C may reuse it, but an input outside that set cannot.
                if (!label.Element.DOMElement.IsUsedAsAnchor || labelsMultiUsage.TryGetValue(label, out var usages) && usages.Contains(node))
                {
                    if (label.Element.DOMElement.ContainedByInputElement == null)
                    {
                        if (!labelsMultiUsage.ContainsKey(label))
                        {
                            // The list is stored only the first time, so the first input's sibling
                            // set fixes which inputs may share the label.
                            labelsMultiUsage[label] = siblings.Where(ch => ch.Element.IsInput()).ToList();
                        }

                        return label;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Climbs toward the root and returns the children of the highest accepted parent, or null
        /// if the node has no parent. A level with zero or one input is always accepted. Without
        /// the flag, the climb stops at the first level with more than one input. With the flag, a
        /// level's input count must not exceed the last multi-input count. For example, counts 1,
        /// 3, 3, 5 going up accept both 3-input levels, stop before the 5, and return the second
        /// 3-input child set.
        /// </summary>
        private static DOMTreeNode[] GetChildrenWhileSingleInput(DOMTreeNode node, bool allowMoreThan1Input = false)
        {
            DOMTreeNode[] siblings = null;
            var parentAndChillClimbedWith1Input = 0;
            for (; node?.GetParent() != null; node = node.GetParent())
            {
                var children = node.GetParent().GetFlatNonContainerChildren();
                var inputCount = children.Count(e => e.Element.IsInput());
                if (inputCount > 1)
                {
                    if (allowMoreThan1Input && (parentAndChillClimbedWith1Input == 0 || parentAndChillClimbedWith1Input >= inputCount))
                    {
                        parentAndChillClimbedWith1Input = inputCount;
                    }
                    else
                    {
                        break;
                    }
                }

                siblings = children;
            }

            return siblings;
        }
    }
}
