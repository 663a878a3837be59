/*
 * Overlap relation kinds: none, contains or intersects.
 */
namespace UiPath.Shared.Anchor2
{
    internal enum RelationOverlapType
    {
        None,
        Contains,
        Intersects
    }
}
