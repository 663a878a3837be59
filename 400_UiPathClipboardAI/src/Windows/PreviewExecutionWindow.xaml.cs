/*
 * Hosts the preview-execution dialog, whose behaviour is driven by a PreviewExecutionViewModel.
 * The constructor links the window and view model in both directions. It then sets the DataContext
 * before loading the XAML. Keyboard focus is pulled back to the window after title-bar drags,
 * mouse presses and deactivation, so any key no child handled reaches the view model's HandleKey.
 * Closing the window sets the view model's IsClosed.
 */
using System;
using System.Windows;
using System.Windows.Input;

using UiPath.ClipboardAI.ViewModels;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Windows
{
    internal partial class PreviewExecutionWindow: IDialogWindow, IWindow
    {
        private readonly PreviewExecutionViewModel _viewModel;

        public PreviewExecutionWindow(PreviewExecutionViewModel vm)
        {
            _viewModel = vm;
            // Back-reference so the view model can act on its window.
            _viewModel.Window = this;
            // Set before InitializeComponent so bindings resolve against the view model from the
            // start.
            DataContext = vm;
            InitializeComponent();
        }

        private void OnTitlebarDragMoveStarted(object sender, RoutedEventArgs e)
        {
            // Leave focus alone if another handler already dealt with the event.
            if (e.Handled)
                return;

            FocusManager.SetFocusedElement(this, this);
            Keyboard.Focus(this);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Base handling runs first so keys consumed by child controls never reach the view
            // model.
            base.OnKeyDown(e);
            if (e.Handled)
                return;

            // The key is marked handled only when HandleKey returns true.
            e.Handled = _viewModel.HandleKey(e.Key);
        }

        //since the focus moves randomly when the user presses around, we put it back on this window when the user does anything
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Handled)
                return;

            FocusManager.SetFocusedElement(this, this);
            Keyboard.Focus(this);
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            // Makes the window the focused element of its scope, so focus comes back to it when
            // the window is reactivated.
            FocusManager.SetFocusedElement(this, this);
            Keyboard.Focus(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Runs after base closing logic so the view model sees the window as fully closed.
            _viewModel.IsClosed = true;
        }

        IntPtr IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
    }
}
