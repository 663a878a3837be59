/*
 * Code-behind for the documentation search panel. It captures the first panel view model set as
 * its DataContext and passes the control's visibility changes to that view model's IsVisible. On a
 * submit event it runs the search command and sends a loading notice through the screen reader
 * service when one can be resolved.
 */
using System.Diagnostics;
using System.Windows;
using UiPath.Studio.App.Desktop.Configuration;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.Accessibility;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Views;

public partial class DocumentationSearchPanel
{
    private IDocumentationSearchPanelViewModel? _viewModel = null!;

    public DocumentationSearchPanel()
    {
        InitializeComponent();
        DataContextChanged += DocumentationSearchPanel_DataContextChanged;
        IsVisibleChanged += DocumentationSearchPanel_IsVisibleChanged;
    }

    private void DocumentationSearchPanel_IsVisibleChanged(
        object sender,
        DependencyPropertyChangedEventArgs e)
    {
        // Visibility changes that arrive before a view model is attached are dropped.
        if (_viewModel != null && e.NewValue is bool isVisible)
        {
            _viewModel.IsVisible = isVisible;
        }
    }

    private void DocumentationSearchPanel_DataContextChanged(
        object sender,
        DependencyPropertyChangedEventArgs e)
    {
        if (DataContext is IDocumentationSearchPanelViewModel viewModel)
        {
            _viewModel = viewModel;
            // Unsubscribes after the first matching view model, so a later DataContext change does
            // not replace _viewModel.
            DataContextChanged -= DocumentationSearchPanel_DataContextChanged;
        }
    }

    private void DocumentationSearchAutopilotPrompt_SubmitEvent(
        object sender,
        EventArgs e)
    {
        // Only the concrete view model type exposes SearchCommand here. Any other DataContext
        // skips the search but still sends the screen reader notice.
        if (DataContext is DocumentationSearchPanelViewModel searchViewModel)
        {
            searchViewModel.SearchCommand.Execute(null);
        }

        // When no resolver or screen reader service is available, an error is traced and the
        // notification is skipped.
        if (ApplicationServices.ServiceResolver?.TryResolveType<IScreenReaderService>() is not { } screenReaderService)
        {
            Trace.TraceError("DocumentationSearchPanel: screen reader service not available");
            return;
        }

        screenReaderService.SendNotification(LocalizationResources.Resources.DocumentationSearchAnswer_Loading);
    }
}
