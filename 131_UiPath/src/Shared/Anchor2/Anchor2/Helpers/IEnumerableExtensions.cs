/*
 * Two greedy filters over scored boxes that drop nested boxes, keeping either the outer or the
 * inner box of each nested pair.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Core.Activities.Anchor2;

namespace UiPath.Shared.Anchor2.Anchor2.Helpers
{
    public static class IEnumerableExtensions
    {
        public static IEnumerable<Box> ExcludeSmallerBoxes(this IEnumerable<Box> boxes)
        {
            var results = new List<Box>();
            // Ordered by score, then larger first; a box is skipped when a kept box encloses it.
            // Equal-score 10×10 and an enclosed 4×4 keep only the 10×10; if the 4×4 scores higher,
            // both stay.
            foreach (var box in boxes.OrderByDescending(b => b.Score).ThenByDescending(b => b.Rectangle.Area()))
            {
                if (!results.Any(a => a.Rectangle.Contains(box.Rectangle)))
                {
                    results.Add(box);
                }
            }

            return results;
        }

        public static IEnumerable<Box> ExcludeLargerBoxes(this IEnumerable<Box> boxes)
        {
            var results = new List<Box>();
            foreach (var box in boxes.OrderByDescending(b => b.Score).ThenBy(b => b.Rectangle.Area()))
            {
                if (!results.Any(a => box.Rectangle.Contains(a.Rectangle)))
                {
                    results.Add(box);
                }
            }

            return results;
        }
    }
}
