/*
 * Code-behind for a feedback button with a popup, with a FeedbackWidgetViewModel as its data
 * context. The button's keyboard-focus handler resets the view model and opens the popup, and each
 * close of the popup executes the send-feedback command. A close request checks focus and mouse
 * position again, after a short delay when focus is outside the popup. The view model can ask for
 * the comment box to be focused, which activates the window first.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using UiPath.ClipboardAI.ViewModels;
using UiPath.Shared.Recorder.Design.Extensions;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Controls;

internal partial class FeedbackWidget
{
    private readonly FeedbackWidgetViewModel _viewModel;
    private readonly IWin32Service _win32Service;

    public FeedbackWidget()
    {
        _viewModel = new FeedbackWidgetViewModel();
        _win32Service = ServiceResolver.Instance.Get<IWin32Service>();
        DataContext = _viewModel;
        InitializeComponent();

        _viewModel.FocusCommentRequested += OnViewModelFocusCommentRequested;
    }

    /// <summary>
    /// The popup offset follows the system menu drop alignment: 70 when menus drop right-aligned,
    /// -51 otherwise.
    /// </summary>
    public double PopupHorizontalOffset => SystemParameters.MenuDropAlignment ? 70 : -51;
    public bool IsPopupOpen => RefFeedbackPopup.IsOpen;

    public void ClosePopup()
    {
        RefFeedbackPopup.IsOpen = false;
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        // Marks left clicks on the widget as handled so they don't bubble to parent elements.
        e.Handled = true;
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        base.OnKeyUp(e);

        if (e.Handled)
        {
            return;
        }

        if (e.Key == Key.Escape)
        {
            e.Handled = true;
            RefFeedbackPopup.IsOpen = false;
        }
    }

    private void OnPopupClosed(object sender, EventArgs e)
    {
        // Runs on every close of the popup, whether by Escape, ClosePopup or the delayed focus
        // check, and sends feedback through the view model.
        _viewModel.SendFeedbackCommand.Execute(null);
    }

    private void OnPopupOpened(object sender, EventArgs e)
    {
        // Counts popup openings in the view model, so each open gets a new value.
        _viewModel.InstanceId++;
    }

    private void OnViewModelFocusCommentRequested(object sender, EventArgs e)
    {
        var window = this.GetParent<Window>();
        // An inactive window is activated and the popup raised to topmost again before focus moves
        // to the comment box.
        if (!window.IsActive)
        {
            window.Activate();
            BringPopupIntoView();
        }

        Keyboard.Focus(RefFeedbackComment);
    }

    private void RefFeedbackButtonOnKeyboardFocus(object sender, EventArgs e)
    {
        ShowPopup(sender, e);
    }

    private void RefFeedbackButtonOnClick(object sender, RoutedEventArgs e)
    {
        Keyboard.Focus(RefFeedbackPopupHeader);
    }

    private void ShowPopup(object sender, EventArgs e)
    {
        _viewModel.ResetCommand.Execute(null);
        RefFeedbackPopup.IsOpen = true;
        BringPopupIntoView();
    }

    private async void ClosePopup(object sender, EventArgs e)
    {
        if (!RefFeedbackPopup.IsKeyboardFocusWithin)
        {
            // When focus is outside the popup, waits 200 ms before checking, which gives the
            // pointer time to reach the popup or the button; focus inside keeps the popup open in
            // any case.
            await System.Threading.Tasks.Task.Delay(200);
        }

        if (!ShouldShowPopup())
        {
            RefFeedbackPopup.IsOpen = false;
        }
    }

    private bool ShouldShowPopup()
    {
        return RefFeedbackPopup.IsKeyboardFocusWithin || RefFeedbackPopup.IsMouseOver || RefFeedbackButton.IsMouseOver;
    }

    private System.Windows.Controls.Button GetPopupToggleButton(
        System.Windows.Controls.Primitives.Popup popup)
    {
        // Treats the popup's placement target as its toggle button; the result is null when that
        // target isn't a Button, and Escape then goes unhandled.
        return popup.PlacementTarget as System.Windows.Controls.Button;
    }

    private void OnPopupKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Escape)
        {
            return;
        }

        if (!(sender is System.Windows.Controls.Primitives.Popup popup))
        {
            return;
        }

        var popupToggleButton = GetPopupToggleButton(popup);
        if (popupToggleButton == null)
        {
            return;
        }

        ClosePopupIfNeeded(popup, popupToggleButton);
        e.Handled = true;
    }

    private void ClosePopupIfNeeded(Popup popup, object popupToggleButton)
    {
        // Only an open popup whose toggle button is an input element is closed, and focus then
        // returns to that button.
        if (!popup.IsOpen || !(popupToggleButton is IInputElement popupToggleButtonInputElement))
        {
            return;
        }

        popup.IsOpen = false;
        Keyboard.Focus(popupToggleButtonInputElement);
    }

    private void BringPopupIntoView()
    {
        // A WPF popup is shown in its own HwndSource; that window's handle is set topmost so the
        // popup stays above other windows.
        var window = ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(RefFeedbackPopup.Child))
            .Handle;
        _win32Service.SetTopMost(window, true);
    }
}
