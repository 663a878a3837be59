/*
 * Holds a horizontal and a vertical arrow offset as integers.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal record ClickPointInfo
    {
        public int ArrowOffsetX { get; init; }
        public int ArrowOffsetY { get; init; }
    }
}
