namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject;

public interface ITutorialService
{
}
