/*
 * Code-behind for the workflow fix panel. It takes the first IWorkflowFixPanelViewModel assigned
 * as its data context and copies the control's visibility into that view model's IsVisible.
 */
using System.Windows;
using System.Windows.Controls;

using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Views;

public partial class WorkflowFixPanel
{
    private IWorkflowFixPanelViewModel? _viewModel;

    public WorkflowFixPanel()
    {
        InitializeComponent();
        DataContextChanged += WorkflowSuggestionsPanel_DataContextChanged;
        IsVisibleChanged += WorkflowSuggestionsPanel_IsVisibleChanged;
    }

    private void WorkflowSuggestionsPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Visibility changes that arrive before a view model is attached are dropped.
        if (_viewModel is { } && e.NewValue is bool isVisible)
        {
            _viewModel.IsVisible = isVisible;
        }
    }

    private void WorkflowSuggestionsPanel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (DataContext is not IWorkflowFixPanelViewModel vm)
        {
            return;
        }

        _viewModel = vm;
        // Unsubscribing here means later data context changes never replace the captured view
        // model.
        DataContextChanged -= WorkflowSuggestionsPanel_DataContextChanged;
    }
}
