namespace UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

/// <summary>
/// A card of the autopilot panel whose texts are set by its creator; it needs the Orchestrator connection
/// unless told otherwise.
/// </summary>
public class PanelCardViewModel : PanelCardViewModelBase
{
    public PanelCardViewModel(string id, AutopilotPanelCardType type, bool needsOrchestratorConnection = true)
        : base(id, needsOrchestratorConnection, type)
    {
    }
}
