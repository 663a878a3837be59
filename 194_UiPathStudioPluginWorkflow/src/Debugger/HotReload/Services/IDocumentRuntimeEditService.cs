namespace UiPath.Studio.Plugin.Workflow.Debugger.HotReload.Services;

/// <summary>
/// Lets the active workflow be edited while a run is paused (hot reload), and sets it back to
/// read-only afterwards.
/// </summary>
internal interface IDocumentRuntimeEditService
{
    void TrySetActiveDocumentAsEditable();

    void Clear();
}
