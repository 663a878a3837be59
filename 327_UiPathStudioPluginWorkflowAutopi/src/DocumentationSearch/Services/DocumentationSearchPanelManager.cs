/*
 * Adds the documentation search panel to the web view panel host, and removes it, as projects load
 * and unload. Each registration is guarded so that at most one panel exists at a time. Loading and
 * registration are pushed onto the dispatcher. The panel id and view model are kept together so
 * that unregistering can remove the content and dispose the view model.
 */
using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Views;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.DocumentationSearch.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.AutopilotPanel;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Services;

using UiPath.Studio.Plugin.Workflow.Autopilot.LocalizationResources;

internal class DocumentationSearchPanelManager : IDocumentationSearchPanelManager
{
    private readonly IWebViewPanelContentService _webViewPanelContentService;
    private readonly IProjectLoaderService _projectLoaderService;
    private readonly Func<IDocumentationSearchPanelViewModel> _suggestionsPanelViewModelFactory;
    private readonly IDocumentationSearchService _documentationSearchService;
    private readonly IDispatcherService _dispatcherService;
    /// <summary>
    /// Non-null exactly while a panel is registered; it serves as the guard against double
    /// registration and as the key for removing the content.
    /// </summary>
    private string? _panelId;
    private IDocumentationSearchPanelViewModel? _panelViewModel;

    public DocumentationSearchPanelManager(
        IWebViewPanelContentService webViewPanelContentService,
        IProjectLoaderService projectLoaderService,
        Func<IDocumentationSearchPanelViewModel> suggestionsPanelViewModelFactory,
        IDispatcherService dispatcherService,
        IDocumentationSearchService documentationSearchService)
    {
        _webViewPanelContentService = webViewPanelContentService;
        _projectLoaderService = projectLoaderService;
        _suggestionsPanelViewModelFactory = suggestionsPanelViewModelFactory;
        _dispatcherService = dispatcherService;
        _documentationSearchService = documentationSearchService;
        projectLoaderService.ProjectLoaded += ProjectLoaderService_ProjectLoaded;
        projectLoaderService.ProjectUnloaded += ProjectLoaderService_ProjectUnloaded;
        documentationSearchService.AvailabilityChanged += DocumentationSearchService_AvailabilityChanged;

        // Covers the case where a project is already open when this manager is created, since
        // ProjectLoaded will not fire for it.
        if (projectLoaderService.CurrentProject is not null)
        {
            _dispatcherService.BeginInvokeAsync(async () =>
            {
                // The connection settings are refreshed before RegisterPanel reads IsAvailable, so
                // availability is judged on freshly fetched settings.
                await _documentationSearchService.RefreshConnectionStatus();
                await RegisterPanel();
            });
        }
    }

    private void DocumentationSearchService_AvailabilityChanged(object? sender, EventArgs e) { }

    private void ProjectLoaderService_ProjectUnloaded(object? sender, EventArgs e)
    {
        // Unload and load events raised during a project reload are ignored, so the panel stays
        // registered across a reload.
        if (!_projectLoaderService.IsReloadingProject)
        {
            _dispatcherService.BeginInvokeAsync(UnregisterPanel);
        }
    }

    private void ProjectLoaderService_ProjectLoaded(object? sender, EventArgs e)
    {
        if (!_projectLoaderService.IsReloadingProject)
        {
            _dispatcherService.BeginInvokeAsync(async () =>
            {
                await _documentationSearchService.RefreshConnectionStatus();
                await RegisterPanel();
            });
        }
    }

    /// <summary>
    /// Does nothing when no panel is registered. Otherwise it removes the content first, then
    /// disposes the view model and clears both fields, so a later RegisterPanel can create a new
    /// panel.
    /// </summary>
    private async Task UnregisterPanel()
    {
        if (_panelId is not null)
        {
            await _webViewPanelContentService.RemoveContent(_panelId);
            _panelViewModel?.Dispose();
            _panelViewModel = null;
            _panelId = null;
        }
    }

    private async Task RegisterPanel()
    {
        // Projects on the Legacy target framework never get the panel.
        if (_projectLoaderService.CurrentProject?.TargetFramework == TargetFramework.Legacy)
        {
            return;
        }
        // The _panelId check stops a second load, or the constructor path, from registering a
        // duplicate panel.
        if (_documentationSearchService.IsAvailable && _panelId == null)
        {
            await RegisterDocumentationPanel();
        }
    }

    private async Task RegisterDocumentationPanel()
    {
        // A fresh id is used for each registration. It links the PanelCardViewModel to the content
        // and is later passed to RemoveContent.
        _panelId = Guid.NewGuid().ToString();
        _panelViewModel = _suggestionsPanelViewModelFactory.Invoke();

        var panelView = new DocumentationSearchPanel
        {
            DataContext = _panelViewModel
        };

        var promptPanelCardViewModel = new PanelCardViewModel(_panelId, AutopilotPanelCardType.DocumentationSearch)
        {
            Title = Resources.DocumentationSearchPanel_Title,
            Description = Resources.DocumentationSearchPanelCard_Description,
            ActionDisplayName = Resources.DocumentationSearchPanelCard_ActionName,
        };

        await _webViewPanelContentService.RegisterContent(panelView, promptPanelCardViewModel);
    }
}
