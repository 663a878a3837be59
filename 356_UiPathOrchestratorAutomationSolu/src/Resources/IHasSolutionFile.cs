using System.Collections.Generic;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Resources;

/// <summary>
/// A resource that carries files of its own into the solution.
/// </summary>
public interface IHasSolutionFile
{
    IEnumerable<SolutionFile> Files { get; }
}
