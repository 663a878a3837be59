/*
 * Greedy filters that drop nested areas, keeping the outer or the inner one of each nested pair
 * after ranking by ContentScore and region size, plus a helper that returns a sequence as a
 * read-only list without copying when it already is one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UiPath.Core.Activities.Anchor2;

namespace UiPath.Shared.Anchor2
{
    internal static class IEnumerableExtensions
    {
        public static IEnumerable<Area> ExcludeSmallerBoxes(this IEnumerable<Area> boxes)
        {
            var results = new List<Area>();
            foreach (var box in boxes.OrderByDescending(b => b.ContentScore).ThenByDescending(b => b.Region.Area()))
            {
                if (!results.Any(a => a.Region.Contains(box.Region)))
                {
                    results.Add(box);
                }
            }

            return results;
        }

        public static IEnumerable<Area> ExcludeLargerBoxes(this IEnumerable<Area> boxes)
        {
            var results = new List<Area>();
            // Among equal scores smaller regions come first, and an area is skipped when it
            // encloses a kept one: an equal-score 10×10 around a 4×4 keeps only the 4×4.
            foreach (var box in boxes.OrderByDescending(b => b.ContentScore).ThenBy(b => b.Region.Area()))
            {
                if (!results.Any(a => box.Region.Contains(a.Region)))
                {
                    results.Add(box);
                }
            }

            return results;
        }

        public static IReadOnlyList<T> AsReadOnlyList<T>(this IEnumerable<T> enumerable)
        {
            return enumerable as IReadOnlyList<T> ?? enumerable.ToList();
        }
    }
}
