namespace UiPath.Shared.Workflow;

/// <summary>
/// Identifies an activity across workflows; Id is the platform id, IdRef the designer's reference.
/// </summary>
public sealed class CompositeActivityId
{
    public string Id { get; set; }

    public string IdRef { get; set; }
}
