/*
 * String collection helpers that detect duplicates and compute one-way set differences, using
 * ordinal case-insensitive comparison when no comparer is passed. The generic diff projects both
 * sequences to strings and hands them to the string diff.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TorvaVio.Utils.Collections
{
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// True when no two items are equal under the comparer; All stops at the first Add that
        /// returns false, so the scan ends at the first repeat, and an empty collection gives true.
        /// </summary>
        internal static bool IsSet(this IEnumerable<string> collection, IEqualityComparer<string> comparer)
        {
            var itemSet = new HashSet<string>(comparer);
            return collection.All(itemSet.Add);
        }

        internal static IReadOnlyCollection<string> GetStringDuplicates(this IEnumerable<string> collection, StringComparer comparer = null)
        {
            Check.NotNull(collection, nameof(collection));

            comparer = comparer ?? StringComparer.OrdinalIgnoreCase;
            var itemSet = new HashSet<string>(comparer);
            var duplicates = new HashSet<string>(comparer);

            foreach (string item in collection)
            {
                // Each repeat goes into a second set, so an item seen three times is reported
                // once, keeping the first repeated spelling; [a, A, b, a] yields {A}.
                if (!itemSet.Add(item))
                {
                    duplicates.Add(item);
                }
            }

            return duplicates;
        }

        public static string GetStringDiff(
            this IEnumerable<string> collectionA,
            IEnumerable<string> collectionB,
            StringComparer comparer = null)
        {
            Check.NotNull(collectionA, nameof(collectionA));
            Check.NotNull(collectionB, nameof(collectionB));

            comparer = comparer ?? StringComparer.OrdinalIgnoreCase;

            // Only items of B absent from A are reported, not the reverse, and Except also
            // collapses repeats within B; A=[x], B=[X, y, y] gives "y".
            IEnumerable<string> diff = collectionB.Except(collectionA, comparer);
            return string.Join(", ", diff);
        }

        public static string GetStringDiff<T, U>(this IEnumerable<T> first,
            Func<T, string> firstToString,
            IEnumerable<U> second,
            Func<U, string> secondToString,
            StringComparer comparer = null)
        {
            Check.NotNull(first, nameof(first));
            Check.NotNull(second, nameof(second));
            Check.NotNull(firstToString, nameof(firstToString));
            Check.NotNull(secondToString, nameof(secondToString));

            comparer = comparer ?? StringComparer.OrdinalIgnoreCase;
            return GetStringDiff(first.Select(firstToString), second.Select(secondToString), comparer);
        }
    }
}
