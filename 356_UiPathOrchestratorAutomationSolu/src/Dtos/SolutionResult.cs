using System.Collections.Generic;
using UiPath.Orchestrator.AutomationSolutions.Core.Enums;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Dtos;

/// <summary>
/// The outcome of installing or uninstalling a solution, with the messages about it.
/// </summary>
public class SolutionResult
{
    public SolutionStatus Status { get; set; }

    public List<ServiceMessage> ServiceMessages { get; set; } = new();
}
