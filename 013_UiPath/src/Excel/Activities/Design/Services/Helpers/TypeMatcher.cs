using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Excel.Activities.Design.Services.Helpers;

/// <summary>
/// Picks the results for a target type: each When registers the results of one type, and Select gives those
/// of the first registration whose type is the target type, or none.
/// </summary>
internal class TypeMatcher<TResult>
{
    private readonly List<(Type Type, Func<IEnumerable<TResult>> Results)> _cases = new List<(Type, Func<IEnumerable<TResult>>)>();

    public TypeMatcher<TResult> When<T>(Func<IEnumerable<TResult>> results)
    {
        _cases.Add((typeof(T), results));
        return this;
    }

    /// <summary>Only the matching registration's results are computed.</summary>
    public IEnumerable<TResult> Select(Type targetType)
    {
        var match = _cases.FirstOrDefault(c => c.Type == targetType);
        return match.Results?.Invoke() ?? Enumerable.Empty<TResult>();
    }
}
