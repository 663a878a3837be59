using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;

/// <summary>
/// The collection check that the syntax helpers took from the identity model tokens package, whose current
/// version keeps it internal. A string counts as a collection of its characters.
/// </summary>
internal static class EnumerableExtensions
{
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
}
