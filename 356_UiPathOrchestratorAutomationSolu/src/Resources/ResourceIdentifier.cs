namespace UiPath.Orchestrator.AutomationSolutions.Core.Resources;

/// <summary>
/// Names a resource of a solution that can be exported.
/// </summary>
public class ResourceIdentifier : BaseResourceIdentifier
{
    public Kind Kind { get; set; }
}
