namespace UiPath.Orchestrator.AutomationSolutions.Core.Resources;

/// <summary>
/// Names a resource of a solution by its key.
/// </summary>
public class BaseResourceIdentifier
{
    public string Key { get; set; }
}
