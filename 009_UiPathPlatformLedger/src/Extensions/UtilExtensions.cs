/*
 * Adds one helper that returns true both for a null sequence and for a sequence with no elements.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Platform.Ledger.Extensions
{
    internal static class UtilExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
    }
}
