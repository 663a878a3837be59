/*
 * Membership tests for value types, written as value.In(a, b) instead of list.Contains(value).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Core.Extensions
{
    public static class GenericExtensions
    {
        /// <summary>
        /// In operator reversal
        /// </summary>
        public static bool In<T>(this T value, IEnumerable<T> values) where T : struct
        {
            // Uses default equality. A null sequence makes Contains throw ArgumentNullException.
            return values.Contains(value);
        }

        /// <summary>
        /// In operator reversal
        /// </summary>
        public static bool In<T>(this T value, params T[] values) where T : struct
        {
            return values.Contains(value);
        }
    }
}
