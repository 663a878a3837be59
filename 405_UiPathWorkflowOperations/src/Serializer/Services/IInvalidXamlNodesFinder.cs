using System.Collections.Generic;

namespace UiPath.Workflow.Operations.Serializer.Services;

/// <summary>
/// Finds the nodes of workflow markup that can't be loaded back (unresolved activities).
/// </summary>
public interface IInvalidXamlNodesFinder
{
    /// <summary>The view-state ids of the invalid nodes; empty when there are none.</summary>
    IReadOnlyList<string> FindInvalidNodes(string xaml);
}
