using System;
using System.Collections.Generic;

namespace UiPath.Shared.EnumerableExtensions
{
    /// <summary>
    /// The index search and removal by predicate of List, for any list (an observable collection
    /// raises its change events for each removed item).
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// The index of the first item that matches, or -1.
        /// </summary>
        public static int FindIndex<T>(this IList<T> list, Predicate<T> match)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Removes every item that matches; returns how many were removed.
        /// </summary>
        public static int RemoveAll<T>(this IList<T> list, Predicate<T> match)
        {
            var removed = 0;
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (match(list[i]))
                {
                    list.RemoveAt(i);
                    removed++;
                }
            }
            return removed;
        }
    }
}
