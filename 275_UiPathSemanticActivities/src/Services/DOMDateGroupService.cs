/*
 * Finds runs of three adjacent drop-down or lookup inputs that form day-month-year date groups in
 * a DOM tree. For each unprocessed drop-down or lookup, it climbs to an ancestor that holds enough
 * inputs, then splits those inputs into rows by area. GetGroups scans each row from left to right
 * with a three-element sliding window and yields the groups that IsValid accepts. Each group is
 * linked to its elements. One member becomes the reference element: it takes the group area, gets
 * an anchor, and supplies the group's label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services;

internal class DOMDateGroupService : IDOMDateGroupService
{
    private readonly IDOMGroupAutoAnchor _domGroupAutoAnchor;
    private readonly IDOMDateTimeService _domDateTimeService;

    public DOMDateGroupService(
        IDOMGroupAutoAnchor domGroupAutoAnchor,
        IDOMDateTimeService domDateTimeService)
    {
        _domGroupAutoAnchor = domGroupAutoAnchor;
        _domDateTimeService = domDateTimeService;
    }

    public void CollectDateTimeGroups(DOMTree tree)
    {
        // Every input already placed in a row is recorded here, so another drop-down from the same
        // row is not scanned or grouped again.
        var processed = new HashSet<DOMTreeNode>();
        foreach (var node in tree.GetNodes().Where(e => e.Element.ElementType is UIElementType.DropDown or UIElementType.Lookup))
        {
            if (processed.Contains(node))
            {
                continue;
            }

            var parent = node.GetParent();
            // Climbing stops at the first ancestor with three or more inputs among its flat
            // non-container children; if none qualifies, the root is used.
            while (!parent.IsRoot)
            {
                if (parent.GetFlatNonContainerChildren().Count(ch => ch.Element.IsInput()) >= 3)
                {
                    break;
                }

                parent = parent.GetParent();
            }

            var rows = parent.GetFlatNonContainerChildren().Where(ch => ch.Element.IsInput()).GroupByRow(c => c.Element.Area);
            foreach (var row in rows)
            {
                var rowArray = row.Item2.ToArray();
                // All row members are marked processed before the length check, so short rows are
                // also skipped when reached from another node.
                rowArray.ForEach(
                    e =>
                    {
                        processed.Add(e);
                    });

                // A date group needs exactly three elements, so a row with fewer inputs cannot
                // yield one.
                if (rowArray.Length < 3)
                {
                    continue;
                }

                foreach (var group in GetGroups(rowArray))
                {
                    group.GetElements().ForEach(
                        e =>
                        {
                            ((DOMRawUiNodeElement)e.Element).DateTimeGroupInfo = group;
                        });

                    var groupArea = group.GetArea();

                    // Determines if any of group elements contains belongs to ref. element.
                    // We do not know how did that happen, but it will cause an issue with opening borders by ref element.
                    var outsideAnchoredElements = group.GetElements().Where(e => e.Element.Anchor != null && !groupArea.Contains(e.Element.Anchor.Area));
                    // Among members anchored outside the group area, the anchor shared by the most
                    // members wins. For example, two members anchored to label A and one to B
                    // gives A; if no anchor lies outside, refAnchor stays null.
                    var anchorGroups = outsideAnchoredElements.GroupBy(e => e.Element.Anchor);
                    var orderedAnchorGroups = anchorGroups.OrderByDescending(g => g.Count());
                    var refAnchor = orderedAnchorGroups.FirstOrDefault()?.Key;

                    // The leftmost member is chosen, limited to members anchored to refAnchor when
                    // there is one; at least one member carries that anchor, so First finds an
                    // element.
                    var element = (DOMRawUiNodeElement)group.GetElements().OrderBy(e => e.Element.Area.Left).Where(e => refAnchor == null || e.Element.Anchor == refAnchor).Select(e => e.Element).First();
                    element.Area = groupArea;

                    // With no outside anchor, a geometric anchor is computed from the members'
                    // common parent, preferring its nearest ancestor with a group role.
                    if (refAnchor == null)
                    {
                        if (group.GetElements().Select(e => e.Element).Cast<DOMRawUiNodeElement>().Select(e => tree.GetById(e.Id)).ToArray().TryFindCommonParent(out var commonParentNode))
                        {
                            if (!commonParentNode.TryFindParent(n => n.Element.DOMElement.IsGroupByRole(), out var groupRoleParent))
                            {
                                groupRoleParent = commonParentNode;
                            }

                            var anchor = _domGroupAutoAnchor.GetGroupAutoAnchor(groupRoleParent, element.Area);
                            element.Anchor = anchor;
                            element.AnchorType = AutoAnchorType.Geometric;

                            refAnchor = anchor;
                        }
                    }

                    // This will help us to create ref elements only for combobox groups.
                    // In other cases we will not deal with group ref element.
                    element.IsDateGroupRefElement = true;

                    // The group gets a label only when the reference anchor is a raw UI node
                    // element.
                    if (refAnchor is IRawUiNodeElement refElement)
                    {
                        group.Label = refElement;
                        group.LabelText = refElement.Text;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Nodes are sorted by left edge, and a node already grouped or not a drop-down or lookup
    /// resets the window. At three nodes a group is built; if it is valid it is yielded and the
    /// window clears, otherwise the oldest node is dropped. For example, lefts 10, 50, 90, 130 with
    /// [10, 50, 90] invalid next try [50, 90, 130].
    /// </summary>
    private IEnumerable<DateTimeGroupInfo> GetGroups(IEnumerable<DOMTreeNode> row)
    {
        var nodes = new List<DOMTreeNode>();
        foreach (var node in row.OrderBy(e => e.Element.Area.Left))
        {
            var elementType = node.Element.ElementType;
            if (node.Element.DateTimeGroupInfo != null || (elementType != UIElementType.DropDown && elementType != UIElementType.Lookup))
            {
                nodes.Clear();
            }
            else
            {
                nodes.Add(node);
                if (nodes.Count == 3)
                {
                    // Component inference writes DateTimeInfo first, so GetDateTimeComponentType
                    // and GetDateTimeComponentFormat can read it when the group is built below.
                    foreach (var child in nodes.Where(f => f.Element.DateTimeInfo?.Type != DateTimeType.Component && f.Element.ElementType == UIElementType.DropDown))
                    {
                        var element = child.Element;
                        var componentType = _domDateTimeService.GetComponentTypeByOptions(element.DOMElement);
                        if (componentType != DateTimeComponentType.None)
                        {
                            element.DOMElement.DateTimeType = DateTimeType.Component;
                            element.DOMElement.DateTimeComponentType = componentType;

                            var fmt = _domDateTimeService.GetDateFormat(element.DOMElement, element.WebContextData);
                            element.DOMElement.DateFormat = fmt?.Format;
                            element.DateTimeInfo = new DateTimeInfo(DateTimeType.Component, componentType, fmt, null, null);
                        }
                    }

                    var group = new DateTimeGroupInfo();
                    foreach (var child in nodes)
                    {
                        group.AddElement(child.Element, GetDateTimeComponentType(child.Element), GetDateTimeComponentFormat(child.Element));
                    }

                    if (IsValid(group))
                    {
                        yield return group;
                        nodes.Clear();
                    }
                    else
                    {
                        nodes.RemoveAt(0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Non-component elements contribute no format.
    /// </summary>
    private static string GetDateTimeComponentFormat(DOMRawUiNodeElement element)
    {
        if (element.DateTimeInfo?.Type == DateTimeType.Component)
        {
            return element.DateTimeInfo.FormatInfo?.Format;
        }

        return null;
    }

    private static DateTimeComponentType GetDateTimeComponentType(DOMRawUiNodeElement element)
    {
        if (element.DateTimeInfo?.Type == DateTimeType.Component)
        {
            return element.DateTimeInfo.ComponentType;
        }

        return DateTimeComponentType.None;
    }

    /// <summary>
    /// A group is accepted only if it passes IsDayMonthYear and, after sorting by left edge, every
    /// later element is RightOf the leftmost one; previous is set once and is never advanced.
    /// </summary>
    private static bool IsValid(IDateTimeGroupInfo group)
    {
        if (group == null)
        {
            return false;
        }

        if (!group.IsDayMonthYear())
        {
            return false;
        }

        DateTimeGroupElement previous = null;
        foreach (var current in group.GetElements().OrderBy(e => e.Element.Area.Left))
        {
            if (previous == null)
            {
                previous = current;
            }
            else
            {
                if (current.Element.Area.GetElementRelationData(previous.Element.Area).AlignmentType != Shared.Anchor2.RelationAlignmentType.RightOf)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
