namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>Whether a framework patch runs before or after the method it patches.</summary>
public enum PatchPosition
{
    Before,
    After
}
