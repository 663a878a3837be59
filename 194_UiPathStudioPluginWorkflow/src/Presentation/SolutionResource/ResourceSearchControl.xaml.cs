/*
 * Templated control that closes its search popup when its view model requests it. When DataContext
 * changes, the close-request subscription moves from the old ResourceSearchTreeViewModel to the
 * new one. Each request is queued on the dispatcher, and the queued action then sets IsPopupOpen
 * to false on the template's PopupButton.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Presentation.SolutionResource;

public sealed class ResourceSearchControl : Control
{
    private const string ResourceSearchButtonName = "ResourceSearchButton";

    static ResourceSearchControl()
    {
        // The default style is looked up by this type, so its theme supplies the template holding
        // the popup button.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ResourceSearchControl),
            new FrameworkPropertyMetadata(typeof(ResourceSearchControl)));
    }

    public ResourceSearchControl()
    {
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is ResourceSearchTreeViewModel oldViewModel)
        {
            // Detaching the old view model stops it from closing this control's popup after being
            // replaced.
            oldViewModel.OnClosePopupRequest -= ClosePopup;
        }

        if (e.NewValue is ResourceSearchTreeViewModel viewModel)
        {
            viewModel.OnClosePopupRequest += ClosePopup;
        }
    }

    private void ClosePopup(object sender, EventArgs e)
    {
        // Queued at background priority, so the close runs after higher-priority dispatcher work
        // already pending.
        Dispatcher.BeginInvoke(new Action(() => ClosePopupInternal()), DispatcherPriority.Background);
    }

    private void ClosePopupInternal()
    {
        // If the template has no PopupButton under that name, a warning is traced and the popup
        // stays open.
        if (Template.FindName(ResourceSearchButtonName, this) is not PopupButton dropDown)
        {
            Trace.TraceWarning("Failed to resolve resource search control popup button");
            return;
        }

        dropDown.IsPopupOpen = false;
    }
}
