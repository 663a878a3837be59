using System;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor
{
    /// <summary>
    /// Flyout host for the code editor.
    /// Contract:
    ///  - DataContext is a <see cref="ICodeEditorViewModel"/>.
    ///  - <see cref="HostEditor"/> takes ownership of the concrete editor
    ///    view and places it in <see cref="EditorHost"/>.
    ///  - Listens for <see cref="ICodeEditorViewModel.RequestClose"/> and
    ///    closes itself; the VM owns lifecycle/value round-trip.
    /// </summary>
    public partial class CodeEditorWidgetWindow : BaseWindow
    {
        private ICodeEditorViewModel _viewModel;
        private CodeEditorView _editorView;

        public CodeEditorWidgetWindow()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Mounts the editor in the host window and takes ownership of its
        /// lifetime.
        /// </summary>
        public void HostEditor(CodeEditorView editorView)
        {
            _editorView = editorView;
            EditorHost.Content = editorView;
        }

        // Re-subscribe on every DataContext change so the window doesn't
        // stack handlers across rebinds.
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the previous view model first keeps at most one RequestClose handler on
            // this window.
            if (_viewModel != null)
            {
                _viewModel.RequestClose -= OnRequestClose;
            }

            // A DataContext that is not an ICodeEditorViewModel leaves the window with no view
            // model and no close subscription.
            _viewModel = e.NewValue as ICodeEditorViewModel;

            if (_viewModel != null)
            {
                _viewModel.RequestClose += OnRequestClose;
            }
        }

        private void OnRequestClose(object sender, EventArgs e)
            => Close();

        // Cancel button handler: closes without saving.
        private void OnCancel(object sender, RoutedEventArgs e)
            => Close();

        protected override void OnClosed(EventArgs e)
        {
            // The window owns the hosted editor, so it is disposed here exactly once and the field
            // cleared.
            if (_editorView != null)
            {
                _editorView.Dispose();
                _editorView = null;
            }

            if (_viewModel != null)
            {
                // Unhooked on close so a later RequestClose from the view model cannot call Close
                // on a closed window.
                _viewModel.RequestClose -= OnRequestClose;
                _viewModel = null;
            }

            base.OnClosed(e);
        }
    }
}
