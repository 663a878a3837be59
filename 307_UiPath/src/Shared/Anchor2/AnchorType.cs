/*
 * Marks an anchor as Required (value 0) or Optional (value 1).
 */
namespace UiPath.Shared.Anchor2
{
    internal enum AnchorType
    {
        Required,
        Optional,
    }
}
