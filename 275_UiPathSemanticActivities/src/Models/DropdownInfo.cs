/*
 * Holds two integer offsets, along x and y, for a dropdown arrow.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal class DropdownInfo
    {
        public int ArrowOffsetX { get; set; }
        public int ArrowOffsetY { get; set; }
    }
}
