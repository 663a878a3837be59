/*
 * Hosts a code editor inside a widget. The view comes from a factory and is placed into the
 * template's PART_EditorHost. An editor view-model, built from the widget's ViewModel on the first
 * data-context change, becomes that view's DataContext. The template and the data context can
 * arrive in either order, so both paths call WireEditorToViewModel, which links the two once both
 * exist. Edits trigger a debounced save marshalled to the dispatcher, and commits flush that save
 * at once. A command opens a modal window with its own editor and view-model, and both are
 * disposed when the dialog closes.
 */
using System;
using System.Activities;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.App.Dispose;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Workflow.Shared.Presentation;
using UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;
using ActiproSoftware.Text;
using UiPath.Studio.Contracts;
using System.Activities.Expressions;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;
using UiPath.Studio.Plugin.Workflow.Business.Helpers;

namespace UiPath.Studio.Plugin.Workflow.Presentation
{
    /// <summary>
    /// Code editor widget with syntax highlighting, on the same editor stack as the Studio
    /// expression editor.
    /// </summary>
    public partial class CodeEditorWidget : MigratedBaseWidgetControl
    {
        /// <summary>
        /// Creates editor views: once for the inline editor and once more for each popup.
        /// </summary>
        private readonly Func<CodeEditorView> _editorViewFactory;
        /// <summary>
        /// Builds an ICodeEditorViewModel from the widget's view-model: once inline and once per
        /// popup.
        /// </summary>
        private readonly Func<IWidgetViewModel, ICodeEditorViewModel> _viewModelFactory;
        private readonly IWindowFactory _windowFactory;
        /// <summary>
        /// Coalesces save requests from typing; the widget itself is passed as the action argument.
        /// </summary>
        private readonly ActionDebouncerAsync<CodeEditorWidget> _saveDebouncer;

        /// <summary>
        /// These stay null until their triggers fire: the view-model on the first non-null data
        /// context, and the view on the first template application that finds the host.
        /// </summary>
        private ICodeEditorViewModel _editorViewModel;
        private CodeEditorView _editorView;
        private ContentPresenter _editorHost;

        public override string EditorMenuItemHeader { get { return LocalizationResources.strings.TextEditorMenuItemHeader; } }
        public ICommandBase OpenEditorDialogCommand { get; }

        public CodeEditorWidget(
            Func<CodeEditorView> editorViewFactory,
            Func<IWidgetViewModel, ICodeEditorViewModel> viewModelFactory,
            ICommandFactory commandFactory,
            IWindowFactory windowFactory)
        {
            _editorViewFactory = editorViewFactory ?? throw new ArgumentNullException(nameof(editorViewFactory));
            _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            _windowFactory = windowFactory ?? throw new ArgumentNullException(nameof(windowFactory));

            // OpenPopup runs when the editor-dialog command executes.
            OpenEditorDialogCommand = commandFactory.CreateCommand(OpenPopup);
            // The outer await waits for the dispatcher to run SaveToViewModel on the widget's
            // thread. The inner await waits for the save that call returns, so a debounced save
            // finishes on the UI thread.
            _saveDebouncer = new ActionDebouncerAsync<CodeEditorWidget>(
                async (widget) => await await widget.Dispatcher.InvokeAsync(widget.SaveToViewModel));

            InitializeComponent();
            // The handler is removed again in Dispose.
            DataContextChanged += OnDataContextChanged;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The editor view is created manually and placed into the template's host presenter.
            if (GetTemplateChild("PART_EditorHost") is not ContentPresenter editorHost)
            {
                // Without the host part there is nowhere to put the editor, so nothing is created.
                return;
            }

            _editorHost = editorHost;
            // Re-applying the template keeps the existing view and its event subscriptions instead
            // of creating and subscribing a second one.
            if (_editorView == null)
            {
                _editorView = _editorViewFactory();
                _editorView.CodeChanged += OnEditorCodeChanged;
                _editorView.CodeCommitted += OnEditorCodeCommitted;
                _editorHost.Content = _editorView;
            }

            // Called from here and from OnDataContextChanged, because either the view or the
            // view-model may exist first.
            WireEditorToViewModel();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Build the editor view-model on the first data-context assignment (widget window open).
            if (ViewModel != null && _editorViewModel is null)
            {
                _editorViewModel = _viewModelFactory(ViewModel);
                _editorViewModel.LanguageId = ReadLanguageMetadata();
                // The == true comparison turns a null ViewModel into false, so the editor stays
                // editable.
                _editorViewModel.IsReadOnly = ViewModel?.IsReadOnly == true;
                WireEditorToViewModel();
            }
        }

        /// <summary>
        /// Does nothing until both the view and the view-model exist; whichever caller runs second
        /// makes the link.
        /// </summary>
        private void WireEditorToViewModel()
        {
            if (_editorView != null && _editorViewModel != null)
            {
                _editorView.DataContext = _editorViewModel;
            }
        }

        public override async ValueTask<bool> CanDisplayCurrentValue()
        {
            var value = await GetViewModelValue();
            // Only text can be shown: null, a plain string, or an Argument whose expression is a
            // string Literal. An Argument holding any other expression type returns false.
            return value is null ||
                   value is string ||
                   (value is Argument argument && argument.Expression is Literal<string>);
        }

        protected override ValueTask LoadFromViewModelInternal()
        {
            // Nothing is loaded here; default is an already completed ValueTask.
            return default;
        }

        protected override async ValueTask SaveToViewModelInternal()
        {
            // Before the first data context there is no editor view-model, so the save is skipped.
            if (_editorViewModel != null)
            {
                await _editorViewModel.Save();
            }
        }

        private void OnEditorCodeChanged(object sender, CodeCommittedEventArgs e)
        {
            // Each change goes through the debouncer instead of saving right away.
            _saveDebouncer.CallAction(this);
        }

        private void OnEditorCodeCommitted(object sender, CodeCommittedEventArgs e)
        {
            // A commit runs the pending save immediately instead of waiting out the debounce.
            _saveDebouncer.RunActionNow();
        }

        private void OpenPopup()
        {
            if (ViewModel == null)
            {
                return;
            }

            // The popup gets its own view-model and view, separate from the inline editor's.
            var popupViewModel = _viewModelFactory(ViewModel);
            popupViewModel.LanguageId = ReadLanguageMetadata();
            popupViewModel.IsReadOnly = ViewModel?.IsReadOnly == true;

            var popupEditor = _editorViewFactory();
            // FillHeight is set only on the popup editor.
            popupEditor.FillHeight = true;

            try
            {
                var windowBase = _windowFactory.CreateWindow<CodeEditorWidgetWindow>(popupViewModel);
                // If the created window cannot be unwrapped to CodeEditorWidgetWindow, the dialog
                // still opens, but without the editor hosted in it.
                if (windowBase is IWindowWrapper windowBaseWrapper && windowBaseWrapper.Unwrap() is CodeEditorWidgetWindow window)
                {
                    window.HostEditor(popupEditor);
                }

                windowBase?.ShowDialog();
            }
            finally
            {
                // Runs after ShowDialog returns, or if window creation throws, so the popup's
                // editor and view-model never outlive the dialog.
                popupEditor.Dispose();
                popupViewModel.Dispose();
            }
        }

        /// <summary>
        /// Falls back to csharp when there is no metadata, no language entry, or a blank value. For
        /// example, a value of "  " gives csharp, while "py" is returned unchanged.
        /// </summary>
        private string ReadLanguageMetadata()
        {
            if (WidgetInfo?.Metadata == null)
            {
                return "csharp";
            }

            return WidgetInfo.Metadata.TryGetValue("language", out var value) && !string.IsNullOrWhiteSpace(value)
                ? value
                : "csharp";
        }

        #region IDisposable Support
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                // Repeated calls return early.
                return;
            }
            if (disposing)
            {
                DataContextChanged -= OnDataContextChanged;
                // The debouncer is disposed before the editor view-model it saves through.
                _saveDebouncer.Dispose();
                if (_editorView != null)
                {
                    // Handlers are detached before the view is disposed, so the view no longer
                    // calls back into this widget.
                    _editorView.CodeChanged -= OnEditorCodeChanged;
                    _editorView.CodeCommitted -= OnEditorCodeCommitted;
                    _editorView.Dispose();
                    _editorView = null;
                }
                _editorViewModel?.Dispose();
                _editorViewModel = null;
                _editorHost = null;
            }

            // Base disposal runs last, including when disposing is false.
            base.Dispose(disposing);
        }
        #endregion
    }
}
