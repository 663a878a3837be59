/*
 * Shows a workflow fix card and panel in the autopilot web view panel while a project is loaded,
 * and keeps the card's text in step with the active document's error count. Registration and
 * unregistration run through the dispatcher. They are skipped while a project is reloading, so the
 * panel survives a reload. A non-null _panelId marks the panel as registered, which stops it from
 * being registered twice. Error added and removed events only refresh the card, reading the count
 * from IActiveDocumentErrorService.
 */
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Views;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.AutopilotPanel;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Services;

using UiPath.Studio.Plugin.Workflow.Autopilot.LocalizationResources;

internal sealed class WorkflowFixPanelManager : IWorkflowFixPanelManager
{
    private readonly IWebViewPanelContentService _webViewPanelContentService;
    private readonly IProjectLoaderService _projectLoaderService;
    private readonly Func<IWorkflowFixPanelViewModel> _suggestionsPanelViewModelFactory;
    private readonly IActiveDocumentErrorService _activeDocumentErrorService;
    private readonly IWorkflowFixShellEndpoint _workflowFixShellEndpoint;
    private readonly IDispatcherService _dispatcherService;
    /// <summary>
    /// Set only while the panel is registered. UnregisterPanel resets it to null together with the
    /// view model and the card.
    /// </summary>
    private string? _panelId;
    private IWorkflowFixPanelViewModel? _panelViewModel;
    private IPanelCardViewModel? _cardViewModel;

    public WorkflowFixPanelManager(
        IWebViewPanelContentService webViewPanelContentService,
        IProjectLoaderService projectLoaderService,
        Func<IWorkflowFixPanelViewModel> suggestionsPanelViewModelFactory,
        IActiveDocumentErrorService activeDocumentErrorService,
        IWorkflowFixShellEndpoint workflowFixShellEndpoint,
        ICodeFixShellEndpoint codeFixShellEndpoint,
        IDispatcherService dispatcherService)
    {
        _webViewPanelContentService = webViewPanelContentService;
        _projectLoaderService = projectLoaderService;
        _suggestionsPanelViewModelFactory = suggestionsPanelViewModelFactory;
        _activeDocumentErrorService = activeDocumentErrorService;
        _workflowFixShellEndpoint = workflowFixShellEndpoint;
        _dispatcherService = dispatcherService;
        workflowFixShellEndpoint.AvailabilityChanged += WorkflowFixShellEndpoint_AvailabilityChanged;
        _workflowFixShellEndpoint.AvailabilityChanged += WorkflowFixShellEndpoint_AvailabilityChanged;
        codeFixShellEndpoint.AvailabilityChanged += WorkflowFixShellEndpoint_AvailabilityChanged;
        projectLoaderService.ProjectLoaded += ProjectLoaderService_ProjectLoaded;
        projectLoaderService.ProjectUnloaded += ProjectLoaderService_ProjectUnloaded;
        activeDocumentErrorService.ErrorsAdded += ActiveDocumentErrorService_ErrorsAdded;
        activeDocumentErrorService.ErrorsRemoved += ActiveDocumentErrorService_ErrorsRemoved;

        // If a project is already open when this manager is built, no ProjectLoaded event will
        // come, so registration is queued here instead.
        if (projectLoaderService.CurrentProject is not null)
        {
            _dispatcherService.BeginInvokeAsync(RegisterPanel);
        }
    }

    private void ProjectLoaderService_ProjectUnloaded(object? sender, EventArgs e)
    {
        // During a reload the panel is kept rather than being torn down and rebuilt.
        if (!_projectLoaderService.IsReloadingProject)
        {
            _dispatcherService.BeginInvokeAsync(UnregisterPanel);
        }
    }

    private void WorkflowFixShellEndpoint_AvailabilityChanged(object? sender, EventArgs e)
    {
    }

    private void ProjectLoaderService_ProjectLoaded(object? sender, EventArgs e)
    {
        if (!_projectLoaderService.IsReloadingProject)
        {
            _dispatcherService.BeginInvokeAsync(RegisterPanel);
        }
    }

    private async Task UnregisterPanel()
    {
        if (_panelId is null)
        {
            return;
        }

        // Content is removed before the view model is disposed. Clearing the fields afterwards
        // lets a later RegisterPanel create a new panel.
        await _webViewPanelContentService.RemoveContent(_panelId);
        _panelViewModel?.Dispose();
        _panelViewModel = null;
        _panelId = null;
        _cardViewModel = null;
    }

    private async Task RegisterPanel()
    {
        await _dispatcherService.InvokeAsync(async () =>
        {
            // Legacy-framework projects never get the panel.
            if (_projectLoaderService.CurrentProject?.TargetFramework == TargetFramework.Legacy)
            {
                return;
            }

            // The _panelId check stops a second card when registration is queued both from the
            // constructor and from ProjectLoaded.
            if (_workflowFixShellEndpoint.IsAvailable && _panelId is null)
            {
                await RegisterAutopilotPanel();
            }
        });
    }

    private async Task RegisterAutopilotPanel()
    {
        // A fresh id for each registration. This same id identifies the content to RemoveContent.
        _panelId = Guid.NewGuid().ToString();
        _panelViewModel = _suggestionsPanelViewModelFactory();

        var suggestionsPanel = new WorkflowFixPanel
        {
            DataContext = _panelViewModel
        };

        _cardViewModel = new PanelCardViewModel(_panelId, AutopilotPanelCardType.WorkflowFix)
        {
            Title = Resources.WorkflowFixPanelCard_Title
        };

        // The card gets its text before RegisterContent, so it is registered with the current
        // count. Later changes come through the error events.
        UpdateCard();
        await _webViewPanelContentService.RegisterContent(suggestionsPanel, _cardViewModel);
    }

    private void ActiveDocumentErrorService_ErrorsRemoved(object? sender, IEnumerable<ErrorSource> e)
    {
        UpdateCard();
    }

    private void ActiveDocumentErrorService_ErrorsAdded(object? sender, IEnumerable<ErrorSource> e)
    {
        UpdateCard();
    }

    private void UpdateCard()
    {
        // Error events that arrive before registration or after unregistration are ignored.
        if (_cardViewModel is null)
        {
            return;
        }

        // The count is read on the calling thread, before the dispatcher call, and the UI thread
        // then only sets the properties.
        var errorsCount = _activeDocumentErrorService.ErrorsCount;
        _dispatcherService.Invoke(() =>
        {
            _cardViewModel.Description = GetCardDescription(errorsCount);
            _cardViewModel.ActionDisplayName = GetCardActionDisplayName(errorsCount);
        });
    }

    private string GetCardDescription(int errorCount)
    {
        if (errorCount == 0)
        {
            return Resources.WorkflowFixPanelCard_NoErrorsDescription;
        }

        if (errorCount == 1)
        {
            return Resources.WorkflowFixPanelCard_SingleErrorDescription;
        }

        // Two or more errors use the format string. For example, 3 errors fill its placeholder
        // with 3.
        return string.Format(Resources.WorkflowFixPanelCard_MultipleErrorDescription, errorCount);
    }

    private string GetCardActionDisplayName(int errorsCount)
    {
        // With no errors the action name is an empty string. Otherwise it is the localized action
        // name.
        return errorsCount == 0
            ? string.Empty
            : Resources.WorkflowFixPanelCard_ActionName;
    }
}
