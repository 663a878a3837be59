namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo.ViewModels;

/// <summary>
/// One way an argument's value can be entered (offered in the workflow information panel): its
/// description, and the widget that edits it (none for the default input type).
/// </summary>
public class InputTypeViewModel
{
    public string Description { get; set; }

    public string Widget { get; set; }
}
