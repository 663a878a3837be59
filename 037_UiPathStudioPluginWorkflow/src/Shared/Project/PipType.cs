namespace UiPath.Studio.Plugin.Workflow.Shared.Project;

/// <summary>
/// How a project made from the template runs in the picture-in-picture session: not at all unless its
/// template says otherwise.
/// </summary>
public enum PipType
{
    None
}
