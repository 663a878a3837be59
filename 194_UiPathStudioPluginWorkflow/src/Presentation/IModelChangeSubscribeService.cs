namespace UiPath.Studio.Plugin.Workflow.Presentation;

public interface IModelChangeSubscribeService
{
}
