using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

/// <summary>
/// The common part of the panel's cards: the identity and kind that a card keeps, and the texts that
/// tell the view when they change.
/// </summary>
public abstract class PanelCardViewModelBase : NotifyPropertyChangedImpl, IPanelCardViewModel
{
    private string _title;
    private string _description;
    private string _actionDisplayName;

    protected PanelCardViewModelBase(string id, bool needsOrchestratorConnection, AutopilotPanelCardType cardType)
    {
        Id = id;
        NeedsOrchestratorConnection = needsOrchestratorConnection;
        CardType = cardType;
    }

    public string Id { get; }

    public bool NeedsOrchestratorConnection { get; }

    public AutopilotPanelCardType CardType { get; }

    public bool IsHeaderVisible { get; set; } = true;

    public string Title
    {
        get => _title;
        set => SetIfChanged(value, ref _title);
    }

    public string Description
    {
        get => _description;
        set => SetIfChanged(value, ref _description);
    }

    public string ActionDisplayName
    {
        get => _actionDisplayName;
        set => SetIfChanged(value, ref _actionDisplayName);
    }
}
