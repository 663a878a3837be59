namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public enum PatchPosition
{
}
