namespace UiPath.Studio.Plugin.Workflow.Project.Models;

public enum Designer
{
}
