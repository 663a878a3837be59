using System.Collections.Generic;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Resources;

/// <summary>
/// The resources exported for a solution.
/// </summary>
public class SolutionResources
{
    public List<ISolutionResource> Resources { get; set; } = new();
}
