using System;
using System.Collections.Generic;

namespace UiPath.Shared.EnumerableExtensions
{
    public static class ListIndexExtensions
    {
        /// <summary>The index of the first item that matches; -1 when none does.</summary>
        public static int FindIndex<T>(this IList<T> list, Func<T, bool> predicate)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (predicate(list[i]))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
