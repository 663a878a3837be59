using System.Collections.Generic;
using System.Linq;

namespace UiPath.Excel
{
    internal static class EnumerableExtensions
    {
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class => source.Where(item => item != null);

        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source) => source ?? Enumerable.Empty<T>();
    }
}
