/*
 * Hosts a ribbon window whose closing is routed through its view model. A user-initiated close is
 * first cancelled, then the view model's asynchronous close runs, and only then does the real
 * close go through. Keys the base window leaves unhandled are passed to the view model. Highlights
 * are turned off while the detection-type drop-down is open. Keyboard focus is pulled back to the
 * window after mouse presses, deactivation and title-bar drags.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon;
using UiPath.ClipboardAI.ViewModels;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Windows {

    /// <summary>
    ///   Interaction logic for DetectionTypeWindow.xaml
    /// </summary>
    internal partial class DetectionTypeWindow : RibbonWindow, IDetectionTypeWindow {

        private readonly DetectionTypeWindowViewModel _viewModel;

        /// <summary>
        /// Set only by CloseAsync, so that the Close call made there is not cancelled and
        /// redirected again by OnClosing.
        /// </summary>
        private bool _isSafeClose;

        /// <summary>
        /// The view model gets a back-reference to the window and becomes the DataContext before
        /// InitializeComponent, so XAML bindings resolve against it from the start.
        /// </summary>
        public DetectionTypeWindow(DetectionTypeWindowViewModel vm) {
            _viewModel = vm;
            _viewModel.Window = this;
            DataContext = _viewModel;

            InitializeComponent();
        }

        public async Task CloseAsync(bool isConfirmed) {
            await _viewModel.CloseAsync(isConfirmed);
            _isSafeClose = true;
            Close();
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);

            if (e.Handled)
                return;
            e.Handled = _viewModel.HandleKey(e.Key);
        }

        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            _viewModel.IsClosed = true;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            base.OnClosing(e);

            if (e.Cancel || _isSafeClose)
                return;

            // Cancels this close and restarts it through CloseAsync(false), which awaits the view
            // model and then closes again with _isSafeClose set.
            e.Cancel = true;
            CloseAsync(false).DoNotAwait();
        }

        private void OnDetectionTypeDropDownClosed(object sender, EventArgs e) {
            _viewModel.EnableHighlights = true;
        }

        private void OnDetectionTypeDropDownOpened(object sender, EventArgs e) {
            _viewModel.EnableHighlights = false;
        }
        
        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e) {
            base.OnMouseDown(e);
            if (e.Handled) return;

            FocusManager.SetFocusedElement(this, this);
            Keyboard.Focus(this);
        }

        protected override void OnDeactivated(EventArgs e) {
            base.OnDeactivated(e);
            FocusManager.SetFocusedElement(this, this);
            Keyboard.Focus(this);
        }

        private void OnTitlebarDragMoveStarted(object sender, RoutedEventArgs e) {
            if (e.Handled) return;
            FocusManager.SetFocusedElement(this, this);
            Keyboard.Focus(this);
        }

        IntPtr IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
    }
}
