/*
 * Width and height limits of 10000, plus overlap ratios of 0.8 and 0.6 used by the auto anchor
 * search.
 */
namespace UiPath.Shared.Anchor2.AutoAnchor
{
    internal static class Constants
    {
        public const int MaxWidth = 10000;
        public const int MaxHeight = 10000;
        public const double Overlap = 0.8;
        public const double HorizontalContainsOverlap = 0.6;
    }
}
