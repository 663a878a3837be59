/*
 * Kinds of automatic anchor an element can carry; None means none.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal enum AutoAnchorType
    {
        None,
        DOM,
        Relations,
        Geometric
    }
}
