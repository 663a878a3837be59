/*
 * A raw element paired with another raw element serving as its anchor.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal interface IRawElementWithAnchor : IRawElement
    {
        IRawElement Anchor { get; }
    }
}
