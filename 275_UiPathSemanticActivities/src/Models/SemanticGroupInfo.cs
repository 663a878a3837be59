using System.Drawing;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// The group that an element of a detected form belongs to: the element that holds the group (whose anchors are
/// the group's) and the area the group covers.
/// </summary>
internal class SemanticGroupInfo
{
    public IRawUiNodeElement Parent { get; set; }

    public Rectangle Area { get; set; }
}

/// <summary>
/// What is highlighted for a group: a node of the parent's application clipped to the group's area.
/// </summary>
internal class SemanticGroupHighlight
{
    public IUiNodeX Node { get; set; }
}
