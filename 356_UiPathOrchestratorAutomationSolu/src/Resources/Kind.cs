namespace UiPath.Orchestrator.AutomationSolutions.Core.Resources;

/// <summary>
/// The kind of a solution resource; Unknown is zero, so an unset kind is unknown.
/// </summary>
public enum Kind
{
    Unknown = 0,
    Task = 1,
}
