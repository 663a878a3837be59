namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// Applies the designer framework patches of the current profile, and removes them again.
/// </summary>
public interface IPatchService
{
    void ApplyPatches();

    void RemovePatches();
}
