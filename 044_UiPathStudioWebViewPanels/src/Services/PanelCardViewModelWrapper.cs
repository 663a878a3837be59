/*
 * Wraps a panel card view model into a card the panel service can register, and adds a settable
 * action command. Title, Description and ActionDisplayName mirror the wrapped model and are copied
 * again on each of its property changes.
 */
using System.ComponentModel;
using System.Windows.Input;
using UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

namespace UiPath.Studio.WebViewPanels.Services;

internal class PanelCardViewModelWrapper : PanelCardViewModelBase
{
    private ICommand _actionCommand;
    private readonly IPanelCardViewModel _cardViewModel;

    /// <summary>
    /// Id, the Orchestrator connection flag and card type are passed to the base once, so later
    /// changes to them on the source are not picked up.
    /// </summary>
    public PanelCardViewModelWrapper(IPanelCardViewModel cardViewModel)
        : base(cardViewModel.Id, cardViewModel.NeedsOrchestratorConnection, cardViewModel.CardType)
    {
        _cardViewModel = cardViewModel;
        RefreshProperties();
        _cardViewModel.PropertyChanged += _cardViewModel_PropertyChanged;
    }

    public ICommand ActionCommand
    {
        get => _actionCommand;
        set => SetIfChanged(value, ref _actionCommand);
    }

    private void RefreshProperties()
    {
        Title = _cardViewModel.Title;
        Description = _cardViewModel.Description;
        ActionDisplayName = _cardViewModel.ActionDisplayName;
    }

    /// <summary>
    /// Any property change, whatever its name, re-copies all three text properties.
    /// </summary>
    private void _cardViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) => RefreshProperties();
}
