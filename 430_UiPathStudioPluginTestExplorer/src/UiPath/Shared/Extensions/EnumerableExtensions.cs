using System.Collections.Generic;
using System.Linq;

namespace UiPath.Shared.Extensions;

internal static class EnumerableExtensions
{
    /// <summary>Whether the sequence is null or holds nothing.</summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
}
