/*
 * Drives the content of a single tool window: a map of id-keyed shell panels (web view or WPF),
 * plus the cards and toolbar buttons that the tool window holds. Changes to connection settings,
 * project loading, Autopilot availability and experience are moved onto the dispatcher and mostly
 * end in UpdatePanelView. UpdatePanelView chooses between cards, a placeholder or a pending panel
 * from the project's target framework, connection availability and the current experience. A panel
 * requested while Autopilot is unavailable is parked in _panelToDisplay for later. Web view panels
 * are disposed when released, removed, or when a project unloads outside a reload.
 */
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;
using System.Collections.Concurrent;
using UiPath.Studio.Activities.Api.AiRobot;
using UiPath.Studio.WebViewPanels.Interfaces;
using UiPath.Studio.WebViewPanels.Views;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Shared.Threading;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.WebViewPanels.LocalizationResources;

namespace UiPath.Studio.WebViewPanels.Services
{
    internal sealed class WebViewPanelsService : IWebViewPanelsService
    {
        /// <summary>
        /// Builds a web view panel bound to the shared tool window; the panel is only stored after
        /// its Initialize call completes.
        /// </summary>
        private readonly Func<WebViewSource, IWebViewPanelToolWindow, IShellWebViewPanel> _shellWebViewPanelFactory;
        private readonly Func<FrameworkElement, IWebViewPanelToolWindow, IWpfShellPanel> _wpfPanelFactory;
        private readonly IDispatcherService _dispatcherService;
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly IToolWindowService _toolWindowService;
        private readonly IAutopilotConnectionState _autopilotConnectionState;
        private readonly IProjectLoaderService _projectLoaderService;
        private readonly IAutopilotExperienceService _experienceService;
        private readonly IProfile _profile;
        private readonly ICommandFactory _commandFactory;
        /// <summary>
        /// Id given to the card that EnsureSwitchToChatCard creates; that method detects an
        /// existing card by its type, not by this id.
        /// </summary>
        private const string SwitchToChatCardId = "autopilot-switch-to-chat";

        private readonly IWebViewPanelToolWindow _webViewPanel;
        /// <summary>
        /// Keyed by caller-supplied id; the two Initialize methods refuse an id that is already
        /// present, so each id maps to one panel.
        /// </summary>
        private readonly Dictionary<string, IShellPanel> _panels = new();
        /// <summary>
        /// Empty means nothing is pending. ShowPanel sets it while Autopilot is unavailable, and
        /// ShowConnectionDependentContent or RemoveAllContent clears it.
        /// </summary>
        private string _panelToDisplay = string.Empty;
        /// <summary>
        /// Cached name; null until connection settings supply one, and
        /// ShowConnectionDependentContent fetches it on demand if it is still empty.
        /// </summary>
        private string _userFirstName;

        public WebViewPanelsService(
            Func<WebViewSource, IWebViewPanelToolWindow, IShellWebViewPanel> shellWebViewPanelFactory,
            IWebViewPanelToolWindow webViewPanelToolWindow,
            Func<FrameworkElement, IWebViewPanelToolWindow, IWpfShellPanel> wpfPanelFactory,
            IDispatcherService dispatcherService,
            IConnectionSettingsService connectionSettingsService,
            IToolWindowService toolWindowService,
            IAutopilotConnectionState autopilotConnectionState,
            IProjectLoaderService projectLoaderService,
            IAutopilotExperienceService experienceService,
            IProfile profile,
            ICommandFactory commandFactory)
        {
            _shellWebViewPanelFactory = shellWebViewPanelFactory;
            _webViewPanel = webViewPanelToolWindow;
            _wpfPanelFactory = wpfPanelFactory;
            _dispatcherService = dispatcherService;
            _connectionSettingsService = connectionSettingsService;
            _toolWindowService = toolWindowService;
            // Each subscription routes an outside change into this service; most handlers end in
            // UpdatePanelView.
            _connectionSettingsService.ConnectionChanged += ConnectionSettingsService_ConnectionChanged;
            _autopilotConnectionState = autopilotConnectionState;
            _projectLoaderService = projectLoaderService;
            _projectLoaderService.ProjectUnloaded += ProjectLoaderService_ProjectUnloaded;
            _projectLoaderService.ProjectLoaded += ProjectLoaderService_ProjectLoaded;
            _autopilotConnectionState.AvailabilityChanged += AutopilotConnectionState_AvailabilityChanged;
            _experienceService = experienceService;
            _profile = profile;
            _commandFactory = commandFactory;
            _experienceService.ExperienceChanged += ExperienceService_ExperienceChanged;
            _webViewPanel.ExperienceRibbonDismissed += WebViewPanel_ExperienceRibbonDismissed;
        }

        private void WebViewPanel_ExperienceRibbonDismissed(object sender, EventArgs e)
        {
            _experienceService.DismissPanelBanner();
        }

        private void ExperienceService_ExperienceChanged(object sender, EventArgs e)
        {
            // Runs on the dispatcher without being awaited; chat enablement is refreshed before
            // the view is re-evaluated.
            _dispatcherService.InvokeAsync(async () =>
            {
                _webViewPanel.RefreshChatEnabled();
                await UpdatePanelView();
            }).DoNotAwait();
        }

        private void ConnectionSettingsService_ConnectionChanged(object sender, ConnectionStatusEventArgs e)
        {
            _dispatcherService.Invoke(() =>
            {
                // A null event or null settings yields a null name, and the tool window keeps the
                // last name it was given.
                _userFirstName = e?.Settings?.UserFirstName;

                if (_userFirstName != null)
                {
                    _webViewPanel.SetUserName(_userFirstName);
                }
            }, true);
        }

        private void AutopilotConnectionState_AvailabilityChanged(object sender, EventArgs e)
        {
            _dispatcherService.InvokeAsync(UpdatePanelView).DoNotAwait();
        }

        private void ProjectLoaderService_ProjectLoaded(object sender, EventArgs e)
        {
            _dispatcherService.InvokeAsync(UpdatePanelView).DoNotAwait();
        }

        private async void ProjectLoaderService_ProjectUnloaded(object sender, EventArgs e)
        {
            // During a reload the panels are kept; otherwise everything is torn down without
            // awaiting disposal.
            if (!_projectLoaderService.IsReloadingProject)
            {
                RemoveAllContent().DoNotAwait();
            }
        }

        private async Task RemoveAllContent()
        {
            // Takes a snapshot before clearing, so the map and the pending panel id are empty
            // before any disposal starts.
            var panels = _panels.Values.ToArray();
            _panels.Clear();
            _webViewPanel.RemoveAllContent();
            _panelToDisplay = string.Empty;

            // Only web view panels need async disposal; WPF panels are just dropped. The disposals
            // run concurrently.
            await Task.WhenAll(panels
                .OfType<IShellWebViewPanel>()
                .Select(async w =>
                {
                    await w.DisposeAsync();
                }));
        }

        private bool HasOrchestratorIndependentCards()
        {
            // A card whose DataContext is not an IPanelCardViewModel yields null here, which is
            // neither false nor true, so it counts as neither independent nor dependent.
            return _webViewPanel.GetCards().Any(c => (c.DataContext as IPanelCardViewModel)?.NeedsOrchestratorConnection == false);
        }

        private void HideOrchestratorDependentContent()
        {
            foreach (var button in _webViewPanel.GetToolbarButtons())
            {
                button.Visibility = Visibility.Collapsed;
            }

            // Cards that do not need Orchestrator stay as they were; all toolbar buttons are
            // hidden regardless.
            foreach (var card in _webViewPanel.GetCards()
                .Where(c => (c.DataContext as IPanelCardViewModel)?.NeedsOrchestratorConnection == true))
            {
                card.Visibility = Visibility.Collapsed;
            }
        }

        private void MakeAllContentVisible()
        {
            foreach (var card in _webViewPanel.GetCards())
            {
                card.Visibility = Visibility.Visible;
            }

            foreach (var button in _webViewPanel.GetToolbarButtons())
            {
                button.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Does nothing without a loaded project. The switch-to-chat card is ensured first so it is
        /// among the cards shown. Legacy projects never consult Autopilot availability, while other
        /// projects defer to ShowCards. The ribbon is updated on every path except the no-project
        /// return.
        /// </summary>
        private async Task UpdatePanelView()
        {
            if (_projectLoaderService.CurrentProject is null)
            {
                return;
            }

            // Example: a Chat experience on a non-Legacy project adds the switch card once; on a
            // Legacy project no card is added.
            if (_experienceService.Experience == AutopilotExperience.Chat
                && _projectLoaderService.CurrentProject.TargetFramework != TargetFramework.Legacy)
            {
                EnsureSwitchToChatCard();
            }

            if (_projectLoaderService.CurrentProject.TargetFramework == TargetFramework.Legacy)
            {
                if (HasOrchestratorIndependentCards())
                {
                    HideOrchestratorDependentContent();
                    _webViewPanel.ShowCards();
                }
                else
                {
                    _webViewPanel.ShowPlaceholder(GetPlaceholderDescription());
                }
            }
            else
            {
                await ShowCards();
            }

            UpdateExperienceRibbon();
        }

        public void AddToolbarButton(ButtonDescription button)
        {
            _webViewPanel.AddToolbarButton(button);
        }

        /// <summary>
        /// Each registration wraps the model in a card control and re-evaluates the view without
        /// awaiting it, so visibility follows the current connection state.
        /// </summary>
        public void RegisterCard(IPanelCardViewModel cardViewModel)
        {
            var card = new WebViewPanelCardControl(cardViewModel.CardType)
            {
                DataContext = cardViewModel
            };
            _webViewPanel.AddCard(card);
            UpdatePanelView().DoNotAwait();
        }

        public async Task ReleaseWebViews(IEnumerable<string> webViewIds)
        {
            foreach (var webViewId in webViewIds)
            {
                // Unknown ids and WPF panels are skipped and left in the map; a web view is
                // removed only after its disposal finishes.
                if (!_panels.TryGetValue(webViewId, out var webViewWrapper))
                {
                    continue;
                }

                if (webViewWrapper is not IShellWebViewPanel webViewPanel)
                {
                    continue;
                }

                await webViewPanel.DisposeAsync();
                _panels.Remove(webViewId);
            }
        }

        /// <summary>
        /// Priority: when Autopilot is available, full content is shown; otherwise independent
        /// cards are shown with the rest hidden; with no independent cards, a placeholder is shown.
        /// </summary>
        public async Task ShowCards()
        {
            if (_autopilotConnectionState.IsAvailable)
            {
                await ShowConnectionDependentContent();
            }
            else if (HasOrchestratorIndependentCards())
            {
                HideOrchestratorDependentContent();
                _webViewPanel.ShowCards();
            }
            else
            {
                _webViewPanel.ShowPlaceholder(GetPlaceholderDescription());
            }
        }

        public async Task ReplaceCards(AutopilotPanelCardType cardType, IEnumerable<IPanelCardViewModel> newCards)
        {
            // Every existing card whose model has cardType is swapped for new controls, one per
            // model. The method awaits nothing, so it completes synchronously.
            _webViewPanel.ReplaceCards(
                _webViewPanel.GetCards()
                .Where(c =>
                {
                    return c.DataContext is IPanelCardViewModel model && model.CardType == cardType;
                }).ToArray(),
                newCards
                .Select(c =>
                {
                    return new WebViewPanelCardControl(c.CardType)
                    {
                        DataContext = c
                    };
                }).ToArray());
        }

        public bool IsPanelInitialized(string id)
        {
            return _panels.ContainsKey(id);
        }

        public async Task ShowPanel(string id, bool headerVisibility = true)
        {
            // Throws for an unregistered id. While Autopilot is unavailable, the id is only
            // remembered, and a later call overwrites an earlier one, so only the latest is kept.
            if (!_panels.TryGetValue(id, out var panel))
            {
                throw new ArgumentException("Panel not intialized.");
            }

            if (!_autopilotConnectionState.IsAvailable)
            {
                _panelToDisplay = id;
                return;
            }

            await panel.ShowPanel(headerVisibility);
        }

        public async Task InitializeWebViewPanel(WebViewSource panelInfo, string id, Func<string, Task<string>> messageReceivedHandler)
        {
            // Expects a loaded project, because it reads CurrentProject.Directory. The id is
            // stored only after Initialize returns, so a failing initialization leaves the id free
            // to retry.
            if (_panels.ContainsKey(id))
            {
                throw new ArgumentException("Panel already registered.");
            }

            var webViewPanel = _shellWebViewPanelFactory.Invoke(panelInfo, _webViewPanel);
            await webViewPanel.Initialize(messageReceivedHandler, _projectLoaderService.CurrentProject.Directory);

            _panels[id] = webViewPanel;
        }

        public async Task InitializeWpfPanel(FrameworkElement element, string id, bool headerVisibility)
        {
            if (_panels.ContainsKey(id))
            {
                throw new ArgumentException("Panel already registered.");
            }

            var panel = _wpfPanelFactory.Invoke(element, _webViewPanel);
            // Registered before showing, so that ShowPanel can find it; while Autopilot is
            // unavailable, it becomes the pending panel.
            _panels[id] = panel;

            await ShowPanel(id, headerVisibility);
        }

        public async Task<string> SendMessageToWebView(string id, string message)
        {
            if (_panels.TryGetValue(id, out var panel) && panel is IShellWebViewPanel webViewPanel)
            {
                // Yields null for an unknown id, a WPF panel, or a panel without a message
                // adapter.
                return await (webViewPanel.AsyncMessagesAdapter?.SendMessage(message) ?? Task.FromResult<string>(null));
            }

            return null;
        }

        public void RemoveCard(string id)
        {
            var card = _webViewPanel.GetCards().FirstOrDefault(c => c.DataContext is IPanelCardViewModel model && model.Id == id);
            if (card is null)
            {
                return;
            }
            _webViewPanel.RemoveCard(card);

            // A refresh happens only when an Orchestrator-independent card is removed while
            // Autopilot is unavailable. In that case the visible cards may run out, and the view
            // must fall back to the placeholder.
            if (!((IPanelCardViewModel)card.DataContext).NeedsOrchestratorConnection && !_autopilotConnectionState.IsAvailable)
            {
                UpdatePanelView().DoNotAwait();
            }
        }

        public async Task RemovePanel(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            // The view is refreshed before disposal; Remove is a no-op for an unknown id.
            await UpdatePanelView();
            if (_panels.TryGetValue(id, out var panel))
            {
                if (panel is IShellWebViewPanel webViewPanel)
                {
                    await webViewPanel.DisposeAsync();
                }
            }
            _panels.Remove(id);
        }

        public void Focus()
        {
            // Un-hides the shared tool window through the tool window service.
            _toolWindowService.SetToolWindowHiddenState(_webViewPanel, false, true);
        }

        private PanelCardViewModelWrapper GetAutopilotEverywhereCard()
        {
            // Returns null when the card is missing or its DataContext is not a
            // PanelCardViewModelWrapper.
            var card = _webViewPanel?.GetCards()?.FirstOrDefault(c => c.CardType == AutopilotPanelCardType.AutopilotEverywhereCard);

            return card?.DataContext as PanelCardViewModelWrapper;
        }

        private async Task ShowConnectionDependentContent()
        {
            // An empty name from settings is not cached, so settings are queried again on the next
            // call.
            if (string.IsNullOrEmpty(_userFirstName))
            {
                var cfg = await _connectionSettingsService.GetCurrentSettings();
                var name = cfg.UserFirstName;
                if (!string.IsNullOrEmpty(name))
                {
                    _userFirstName = name;
                    _webViewPanel.SetUserName(_userFirstName);
                }
            }

            // Undoes the collapsing done in the Legacy or unavailable modes before any branch
            // below hides cards again.
            MakeAllContentVisible();

            // In Chat mode the everywhere card is hidden and any pending panel stays pending. With
            // nothing pending, the everywhere card's action runs, or the cards are shown if that
            // card is missing. Otherwise the pending panel is shown if still registered, and the
            // pending id is cleared either way.
            if (_experienceService.Experience == AutopilotExperience.Chat)
            {
                HidePanelCard(AutopilotPanelCardType.AutopilotEverywhereCard);
                _webViewPanel.ShowCards();
            }
            else if (string.IsNullOrEmpty(_panelToDisplay))
            {
                var card = GetAutopilotEverywhereCard();
                if (card is not null)
                {
                    card.ActionCommand?.Execute(null);
                }
                else
                {
                    _webViewPanel.ShowCards();
                }
            }
            else
            {
                if (_panels.TryGetValue(_panelToDisplay, out var panel))
                {
                    await panel.ShowPanel();
                }
                _panelToDisplay = string.Empty;
            }
        }

        private void HidePanelCard(AutopilotPanelCardType cardType)
        {
            var cards = _webViewPanel.GetCards()
                .Where(c => c.CardType == cardType);

            foreach (var card in cards)
            {
                card.Visibility = Visibility.Collapsed;
            }
        }

        private void UpdateExperienceRibbon()
        {
            // The ribbon appears only when the profile flag is set, the project is not Legacy, the
            // experience is Panel, and the banner has not been dismissed; any failed condition
            // hides it.
            var showRibbon = _profile.GetFlag("EnableAutopilotChat")
                && _projectLoaderService.CurrentProject?.TargetFramework != TargetFramework.Legacy
                && _experienceService.Experience == AutopilotExperience.Panel
                && !_experienceService.IsPanelBannerDismissed;

            if (!showRibbon)
            {
                _webViewPanel.HideExperienceRibbon();
                return;
            }

            _webViewPanel.ShowExperienceRibbon(BuildSwitchToPanelMessage());
        }

        private InfoBarMessage BuildSwitchToPanelMessage()
        {
            // The action button sets the Chat experience, and closing the bar records the
            // dismissal so later updates keep the ribbon hidden.
            var switchCommand = _commandFactory.CreateCommand(() =>
            {
                _experienceService.SetExperience(AutopilotExperience.Chat);
            });
            var dismissCommand = _commandFactory.CreateCommand(() =>
            {
                _experienceService.DismissPanelBanner();
            });

            var actionControl = new ButtonDescription
            {
                Command = switchCommand,
                Label = strings.AutopilotExperienceBanner_SwitchToPanel
            };
            return new InfoBarMessage(
                strings.AutopilotExperienceBanner_ChatMessage,
                actionControl,
                showActionControl: true,
                closeButtonToolTip: null,
                severityLevel: SeverityLevel.Info)
            {
                CloseCommand = dismissCommand
            };
        }

        private void EnsureSwitchToChatCard()
        {
            // Checked by type, so repeated UpdatePanelView calls add at most one such card.
            var switchCardExists = _webViewPanel.GetCards()
                .Any(c => c.CardType == AutopilotPanelCardType.AutopilotSwitchToChatCard);
            if (switchCardExists)
            {
                return;
            }

            var panelCardModel = new PanelCardViewModel(
                SwitchToChatCardId,
                needsOrchestratorConnection: false,
                type: AutopilotPanelCardType.AutopilotSwitchToChatCard)
            {
                Title = strings.AutopilotChatCard_Title,
                Description = strings.AutopilotChatCard_Description,
                ActionDisplayName = strings.AutopilotChatCard_ActionName
            };
            var cardViewModel = new PanelCardViewModelWrapper(panelCardModel);
            cardViewModel.ActionCommand = _commandFactory.CreateCommand(() =>
            {
                _experienceService.SetExperience(AutopilotExperience.Panel);
            });

            var card = new WebViewPanelCardControl(cardViewModel.CardType) { DataContext = cardViewModel };
            _webViewPanel.AddCard(card);
        }

        private string GetPlaceholderDescription()
        {
            // Priority order: Legacy, then a connection state other than Active, then the disabled
            // text.
            if (_projectLoaderService.CurrentProject?.TargetFramework == TargetFramework.Legacy)
            {
                return strings.WebViewPanelPlaceholder_LegacyDescription;
            }
            else if (_autopilotConnectionState.ConnectionState != AutopilotConnectionState.Active)
            {
                return strings.WebViewPanelPlaceholder_DisconnectedDescription;
            }
            else
            {
                return strings.WebViewPanelPlaceholder_DisabledDescription;
            }
        }
    }
}
