using System;
using System.Collections.Generic;

namespace UiPath.Shared
{
    public static class ListExtensions
    {
        /// <summary>Removes the first item that matches; whether one did.</summary>
        public static bool Remove<T>(this IList<T> list, Func<T, bool> predicate)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (predicate(list[i]))
                {
                    list.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }
    }
}
