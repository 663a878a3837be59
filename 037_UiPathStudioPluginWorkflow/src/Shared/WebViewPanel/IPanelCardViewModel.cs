using System.ComponentModel;

namespace UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

/// <summary>
/// A card of the autopilot panel: its texts (which may change while it is shown), its kind, and whether
/// it needs a connection to Orchestrator to be offered.
/// </summary>
public interface IPanelCardViewModel : INotifyPropertyChanged
{
    string Id { get; }

    bool NeedsOrchestratorConnection { get; }

    AutopilotPanelCardType CardType { get; }

    string Title { get; }

    string Description { get; set; }

    string ActionDisplayName { get; set; }

    /// <summary>Whether the panel's header bar shows while the card's content is open.</summary>
    bool IsHeaderVisible { get; }
}
