namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services;

/// <summary>Why a project is being validated: on the user's request, or before it is published.</summary>
public enum ValidationReason
{
    Validate,
    Publish
}
