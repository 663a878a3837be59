/*
 * Two extension helpers: one returns a copy of an array with one more item, the other empties a
 * non-generic list in place.
 */
using System;
using System.Collections;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Utils
{
    internal static class ArrayUtils
    {
        public static T[] CreateNewArrayAndAdd<T>(this T[] target, T item)
        {
            Check.NotNull(target, nameof(target));

            // The source array is left unchanged; for example, [a, b] plus c returns a new [a, b,
            // c].
            var dest = new T[target.Length + 1];
            target.CopyTo(dest, 0);
            dest[target.Length] = item;

            return dest;
        }

        public static void RemoveAll(this IList list)
        {
            // Each pass removes the last element, so no earlier element has to shift.
            while (list.Count > 0)
            {
                list.RemoveAt(list.Count - 1);
            }
        }
    }
}
