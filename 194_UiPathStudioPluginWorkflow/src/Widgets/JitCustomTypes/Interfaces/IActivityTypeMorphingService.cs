namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

public interface IActivityTypeMorphingService
{
}
