/*
 * Turns mouse, keyboard and popup events on the ribbon toolbar into commands on its
 * DefaultRibbonToolbarStepViewModel. Toolbar hover and blur are coordinated with the paste popup,
 * so moving into that popup does not blur the toolbar. Escape cancels an active indicate, or
 * closes a popup and returns focus to its toggle button. While the paste popup is open, its window
 * handle is exposed to callers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

using UiPath.ClipboardAI.Controls.Ribbon.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;
using UiPath.Semantic.Activities.Enums;

namespace UiPath.ClipboardAI.Controls.Ribbon.DefaultStep;

internal partial class DefaultRibbonToolbarStepView : IRibbonStepWithComponentsView
{
    /// <summary>
    /// Set on every DataContext change. It is null when the context is another type, and then each
    /// command call below is skipped.
    /// </summary>
    private DefaultRibbonToolbarStepViewModel? _viewModel;

    public DefaultRibbonToolbarStepView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    /// <summary>
    /// Yields at most one handle, the paste popup's, and only while that popup is open. The body
    /// runs at enumeration, so the popup state is read then and not when this method is called.
    /// </summary>
    public IEnumerable<nint> GetComponentsHandles()
    {
        var pasteHandle = GetPastePopupHandle();
        if (pasteHandle != IntPtr.Zero)
        {
            yield return pasteHandle;
        }
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        => _viewModel = DataContext as DefaultRibbonToolbarStepViewModel;
    
    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Otherwise, the next element in which cursor is placed, will also consume the cursor.
        if (e.Key == Key.Escape)
        {
            e.Handled = HandleEscape();
        }
        
        base.OnKeyDown(e);
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
        _viewModel?.HoverCommand.Execute(null);
        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
        // Blur is deferred while the paste popup is open, because reaching the popup means leaving
        // the toolbar. OnPastePopupClosed blurs later if the mouse has not come back.
        if (!RefPastePopup.IsOpen)
        {
            _viewModel?.BlurCommand.Execute(null);
        }

        base.OnMouseLeave(e);
    }

    private void OnIndicateButtonMouseEnter(object sender, MouseEventArgs e)
    {
        var hoveredAction = GetHoveredAction();
        if (hoveredAction == null)
        {
            return;
        }
        
        _viewModel?.HoverIndicateCommand.Execute(hoveredAction.Value);
    }

    private void OnIndicateButtonMouseLeave(object sender, MouseEventArgs e)
        => _viewModel?.BlurIndicateCommand.Execute(null);

    private void OnPastePopupClosed(object sender, EventArgs e)
    {
        if (!IsMouseOver)
        {
            _viewModel?.BlurCommand.Execute(null);
        }
    }

    /// <summary>
    /// Returns true only when an indicate was in progress and its cancel command was sent.
    /// </summary>
    private bool HandleEscape()
    {
        if (_viewModel?.IsIndicating == true)
        {
            _viewModel?.CancelIndicateCommand.Execute(null);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns IntPtr.Zero when the popup is closed, when its child has no HwndSource, or when that
    /// source has no handle yet.
    /// </summary>
    private IntPtr GetPastePopupHandle()
    {
        if (!RefPastePopup.IsOpen)
        {
            return IntPtr.Zero;
        }

        return PresentationSource.FromVisual(RefPastePopup.Child) is HwndSource hwndSource
               && hwndSource.Handle != IntPtr.Zero
            ? hwndSource.Handle
            : IntPtr.Zero;
    }
    
    /// <summary>
    /// Buttons are tested in a fixed order and the first one under the mouse wins. Returns null
    /// when none is under the mouse.
    /// </summary>
    private ExecuteOperationAction? GetHoveredAction()
    {
        if (RefIndicateDestinationButton.IsMouseOver)
        {
            return ExecuteOperationAction.DestinationDirectly;
        }

        if (RefIndicateDestinationWithMapperButton.IsMouseOver)
        {
            return ExecuteOperationAction.DestinationWithMapper;
        }

        if (RefIndicateRegionButton.IsMouseOver)
        {
            return ExecuteOperationAction.SelectSubregion;
        }

        if (RefIndicateSourceButton.IsMouseOver)
        {
            return ExecuteOperationAction.Source;
        }

        return null;
    }

    private void OnHistoryEntryMouseClicked(object sender, RoutedEventArgs e)
        => OnHistoryEntryClicked(sender);

    private void OnHistoryEntryKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            OnHistoryEntryClicked(sender);
        }
    }

    /// <summary>
    /// The casts throw unless sender is a FrameworkElement whose DataContext is a
    /// HistoryEntryPreviewViewModel. Clicks and Enter on history items both end here.
    /// </summary>
    private void OnHistoryEntryClicked(object sender)
    {
        var viewModel = (HistoryEntryPreviewViewModel)((FrameworkElement)sender).DataContext;
        _viewModel?.CopyFromHistoryCommand.Execute(viewModel);
    }
    
    /// <summary>
    /// Marking Enter and Space as handled during preview keeps the button's own key-down handling
    /// from running for them.
    /// </summary>
    private void OnIndicateButtonPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter || e.Key == Key.Space)
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Focuses the element that holds focus within the popup's focus scope, or the popup itself
    /// when there is none.
    /// </summary>
    private void OnPopupOpened(object sender, EventArgs e)
    {
        if (sender is Popup popup && popup.IsOpen)
        {
            var focusedElement = FocusManager.GetFocusedElement(popup) ?? popup;
            if (focusedElement is { } element)
            {
                Keyboard.Focus(element);
            }
        }
    }

    /// <summary>
    /// Suppresses the tooltip only on the keyboard-focused element; hovered buttons without focus
    /// still show theirs.
    /// </summary>
    private void OnKeyboardFocusedElementTooltipShown(object sender, ToolTipEventArgs e)
    {
        if (Keyboard.FocusedElement == sender)
        {
            e.Handled = true;
        }
    }

    private void ClosePopupIfNeeded(Popup popup, object popupToggleButton)
    {
        if (popup.IsOpen && popupToggleButton is IInputElement toggleButtonElement)
        {
            popup.IsOpen = false;
            Keyboard.Focus(toggleButtonElement);
        }
    }

    /// <summary>
    /// Returns null when PlacementTarget is not a ToggleButton, and OnPopupKeyDown then ignores
    /// Escape for that popup.
    /// </summary>
    private ToggleButton? GetPopupToggleButton(Popup popup) 
        => popup.PlacementTarget as ToggleButton;
    
    private void OnPopupKeyDown(object sender, KeyEventArgs e)
    {
        // Key.Esc closes automatically the popup. We need to make sure it sets focus back on the button which opened the popup.
        if (e.Key == Key.Escape && sender is Popup popup && GetPopupToggleButton(popup) is { } popupToggleButton)
        {
            ClosePopupIfNeeded(popup, popupToggleButton);
        }
    }
}
