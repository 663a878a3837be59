using System.Collections.Generic;
using System.Linq;

namespace UiPath.Shared
{
    internal static class EnumerableExtensions
    {
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class => source.Where(item => item != null);
    }
}
