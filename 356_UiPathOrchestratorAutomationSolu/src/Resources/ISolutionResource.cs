namespace UiPath.Orchestrator.AutomationSolutions.Core.Resources;

/// <summary>
/// A resource as a solution carries it, made by the export handler of its type.
/// </summary>
public interface ISolutionResource
{
}
