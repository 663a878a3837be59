/*
 * Removes, in one forward pass, every node of a linked list whose value matches a predicate, and
 * returns the count removed.
 */
using System;
using System.Collections.Generic;

namespace UiPath.TorvaVio.Utils.Collections
{
    internal static class LinkedListExtensions
    {
        public static int RemoveWhen<T>(this LinkedList<T> list, Predicate<T> shouldRemove)
        {
            Check.NotNull(list, nameof(list));
            Check.NotNull(shouldRemove, nameof(shouldRemove));

            int removed = 0;
            var node = list.First;
            while (node != null)
            {
                // Next is read before any removal, because a removed node is detached and its Next
                // turns null, which would end the loop early.
                var next = node.Next;
                if (shouldRemove(node.Value))
                {
                    list.Remove(node);
                    removed++;
                }

                node = next;
            }

            return removed;
        }
    }
}
