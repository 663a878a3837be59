namespace UiPath.Studio.Plugin.Workflow.Tutorial.Services.Model;

/// <summary>Which activity a tutorial step looks for: the workflow and the activity's IdRef.</summary>
[Serializable]
public sealed class FindActivityArgs
{
    public string WorkflowId { get; set; }

    public string ActivityIdRef { get; set; }
}
