using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    /// <summary>
    /// Helpers over the plug-in's lists.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// A name that none of the items has: the default name itself when it is free, else the
        /// default name followed by the first number from 1 that makes it free.
        /// </summary>
        public static string GetUniqueStringIdentifier<T>(this IEnumerable<T> items, Func<T, string> selector, string defaultName,
            StringComparison comparisonType = StringComparison.Ordinal)
        {
            var taken = (items ?? Enumerable.Empty<T>()).Select(selector).Where(name => name != null).ToList();
            bool IsTaken(string candidate) => taken.Any(name => string.Equals(name, candidate, comparisonType));

            if (!IsTaken(defaultName))
            {
                return defaultName;
            }

            var suffix = 1;
            while (IsTaken(defaultName + suffix))
            {
                suffix++;
            }

            return defaultName + suffix;
        }

        /// <summary>Adds the items at the end, in order.</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items ?? Enumerable.Empty<T>())
            {
                collection.Add(item);
            }
        }

        /// <summary>Inserts the items at the index, in order.</summary>
        public static void InsertRange<T>(this IList<T> list, int index, IEnumerable<T> items)
        {
            foreach (var item in items ?? Enumerable.Empty<T>())
            {
                list.Insert(index++, item);
            }
        }

        /// <summary>Removes the items that the predicate picks; returns how many.</summary>
        public static int RemoveAll<T>(this ICollection<T> collection, Func<T, bool> predicate)
        {
            var toRemove = collection.Where(predicate).ToList();
            foreach (var item in toRemove)
            {
                collection.Remove(item);
            }

            return toRemove.Count;
        }
    }
}
