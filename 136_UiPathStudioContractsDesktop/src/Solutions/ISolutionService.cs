using System;

namespace UiPath.Studio.Contracts.Desktop.Solutions;

/// <summary>
/// The solution open in the studio; the host implements it.
/// </summary>
public interface ISolutionService
{
    /// <summary>Null while no solution is open.</summary>
    Solution? CurrentSolution { get; }

    /// <summary>Raised when a solution is opened, closed or reloaded.</summary>
    event EventHandler SolutionChanged;
}
