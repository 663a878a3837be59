namespace UiPath.Orchestrator.AutomationSolutions.Core.Dtos;

/// <summary>
/// A message reported back about an action on a solution, such as a validation error.
/// </summary>
public class ServiceMessage
{
    public string Message { get; set; }
}
