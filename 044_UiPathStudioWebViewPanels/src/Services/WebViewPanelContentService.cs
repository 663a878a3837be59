/*
 * Lets callers place WPF content on the web view panels as cards. RegisterContent wraps the card
 * view model and gives it a command. That command either opens the content panel, initializing it
 * on first use and showing it afterwards, or runs the caller's own action. The card is then
 * registered on the dispatcher. RemoveContent removes both the card and its panel.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Shared.AutopilotPanel;
using UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;
using UiPath.Studio.WebViewPanels.Interfaces;

namespace UiPath.Studio.WebViewPanels.Services;

internal sealed class WebViewPanelContentService : IWebViewPanelContentService
{
    private readonly IWebViewPanelsService _webViewPanelsService;
    private readonly ICommandFactory _commandFactory;
    private readonly IDispatcherService _dispatcherService;

    public WebViewPanelContentService(IWebViewPanelsService webViewPanelsService, ICommandFactory commandFactory, IDispatcherService dispatcherService)
    {
        _webViewPanelsService = webViewPanelsService;
        _commandFactory = commandFactory;
        _dispatcherService = dispatcherService;
    }

    public void AddToolbarButton(ButtonDescription button)
    {
        _webViewPanelsService.AddToolbarButton(button);
    }

    public void FocusPanel()
    {
        _dispatcherService.Invoke(() => _webViewPanelsService.Focus(), true);
    }

    public async Task RegisterContent(FrameworkElement content, IPanelCardViewModel cardViewModel, Func<Task> cardAction = null)
    {
        await _dispatcherService.InvokeAsync(async () =>
        {
            var card = new PanelCardViewModelWrapper(cardViewModel);

            // Id and header visibility are captured when the card is registered, so later changes
            // on the view model do not change which panel opens or how it shows.
            var id = cardViewModel.Id;
            var headerVisibility = cardViewModel.IsHeaderVisible;
            if (cardAction == null)
            {
                card.ActionCommand = _commandFactory.CreateTaskCommand(async () =>
                {
                    // The first click creates the panel from content; later clicks only show it
                    // again.
                    if (_webViewPanelsService.IsPanelInitialized(id))
                    {
                        await _webViewPanelsService.ShowPanel(id, headerVisibility);
                    }
                    else
                    {
                        await _webViewPanelsService.InitializeWpfPanel(content, id, headerVisibility);
                    }
                });
            }
            else
            {
                // A supplied action replaces the panel behaviour entirely; content is then never
                // turned into a panel here.
                card.ActionCommand = _commandFactory.CreateTaskCommand(cardAction);
            }

            _webViewPanelsService.RegisterCard(card);
        });
    }

    public async Task RemoveContent(string id)
    {
        await _dispatcherService.InvokeAsync(async () =>
        {
            // The card is removed first, and then the panel removal is awaited.
            _webViewPanelsService.RemoveCard(id);
            await _webViewPanelsService.RemovePanel(id);
        });
    }
}
