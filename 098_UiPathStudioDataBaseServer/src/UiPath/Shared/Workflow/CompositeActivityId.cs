namespace UiPath.Shared.Workflow;

/// <summary>
/// Identifies an activity across workflows; Id is the platform id.
/// </summary>
public sealed class CompositeActivityId
{
    public string Id { get; set; }
}
