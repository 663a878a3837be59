/*
 * Joins the non-null items as text, through ToString when no selector is given. For example, [1,
 * null, 3] becomes "1, 3" with the default separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Scheduler.EntityFramework.Extensions
{
    public static class IEnumerableExtensions
    {
        public static string Join<T>(this IEnumerable<T> ts, Func<T, string> selector = null, string separator = ", ")
        {
            if (selector == null)
            {
                selector = t => t.ToString();
            }
            return string.Join(separator, ts.Where(t => t != null).Select(selector));
        }
    }
}
