namespace UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

/// <summary>The kinds of card that the autopilot panel shows; a kind's cards are replaced together.</summary>
public enum AutopilotPanelCardType
{
    Action,
    AutopilotEverywhereCard,
    AutopilotSwitchToChatCard,
    DocumentationSearch,
    WorkflowFix
}
