/*
 * Lazily yields every item of a forest breadth-first: each sibling collection is enumerated in
 * order, and the child collections of its items are queued for later. Visited items are not
 * tracked, so the input must be acyclic.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TorvaVio.Utils.Collections
{
    internal static class TreeIterator
    {
        public static IEnumerable<T> EnumerateTree<T>(this IEnumerable<T> collection, Func<T, IEnumerable<T>> childrenSelector)
        {
            Check.NotNull(collection, nameof(collection));

            var queue = new Queue<IEnumerable<T>>();
            queue.Enqueue(collection);
            while (queue.Count > 0)
            {
                IEnumerable<T> currentCollection = queue.Dequeue();
                foreach (T item in currentCollection)
                {
                    yield return item;

                    IEnumerable<T> children = childrenSelector(item);
                    // Null or empty child sets are skipped; Any() enumerates the child sequence
                    // once here, and it is enumerated again when dequeued.
                    if (children != null && children.Any())
                    {
                        queue.Enqueue(children);
                    }
                }
            }
        }
    }
}
