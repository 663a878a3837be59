namespace UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

/// <summary>
/// A card of the autopilot panel for a feature's panel (workflow fix, documentation search): they answer through
/// autopilot, so they need the Orchestrator connection.
/// </summary>
public class PanelCardViewModel : PanelCardViewModelBase
{
    public PanelCardViewModel(string id, AutopilotPanelCardType cardType) : base(id, true, cardType)
    {
    }
}
