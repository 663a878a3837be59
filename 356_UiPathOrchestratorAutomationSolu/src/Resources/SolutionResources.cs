using System.Collections.Generic;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Resources;

/// <summary>
/// The resources exported for a solution, and the files they carry.
/// </summary>
public class SolutionResources
{
    public List<ISolutionResource> Resources { get; set; } = new();

    public List<SolutionFile> Files { get; set; } = new();
}
