namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>Names an activity of a workflow file: its id and its id reference (IdRef).</summary>
    public interface IActivityIdentifier
    {
        string ActivityId { get; }

        string ActivityIdRef { get; }

        string WorkflowFilePath { get; }
    }
}
