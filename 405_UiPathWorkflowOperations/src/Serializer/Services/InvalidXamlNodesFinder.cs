using System;
using System.Collections.Generic;

namespace UiPath.Workflow.Operations.Serializer.Services;

/// <summary>
/// Looks for unresolved activities: a plain text search first, the markup is parsed only when it
/// finds one.
/// </summary>
public class InvalidXamlNodesFinder : IInvalidXamlNodesFinder
{
    public IReadOnlyList<string> FindInvalidNodes(string xaml)
    {
        if (string.IsNullOrEmpty(xaml) || !UnresolvedActivityXamlDetector.FastContainsUnresolvedActivities(xaml))
        {
            return Array.Empty<string>();
        }

        return UnresolvedActivityXamlDetector.GetUnresolvedActivityIdRefs(xaml);
    }
}
