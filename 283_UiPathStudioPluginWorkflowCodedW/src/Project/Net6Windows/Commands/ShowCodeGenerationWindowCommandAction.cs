/*
 * Shows the code generation dialog for an editor view and, when the dialog is accepted, moves the
 * caret to the line that the view model reports. The view model is created for each execution from
 * the factory and passed to the window. TargetLine is therefore read from that same instance after
 * the dialog closes. The caret update runs later on the dispatcher, with Executing raised first
 * and any exception reported through Faulted.
 */
using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Views;
using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands
{
    internal class ShowCodeGenerationWindowCommandAction : EditActionBase, IOmnisharpCommand
    {
        private readonly IWindowFactory _windowFactory;
        private readonly IDispatcherService _dispatcherService;
        private readonly Func<IEditorView, ICodeGenerationViewModel> _viewModelFactory;

        public ShowCodeGenerationWindowCommandAction(
            IWindowFactory windowFactory,
            IDispatcherService dispatcherService,
            Func<IEditorView, ICodeGenerationViewModel> viewModelFactory)
            : base("ShowCodeGenerationWindowCommandAction")
        {
            _windowFactory = windowFactory;
            _dispatcherService = dispatcherService;
            _viewModelFactory = viewModelFactory;
        }

        public EventHandler Executing { get; set; }

        public EventHandler<AnalyticsErrorEventArgs> Faulted { get; set; }

        public override void Execute(IEditorView view)
        {
            var lineVM = _viewModelFactory(view);
            var generationWindow = _windowFactory.CreateWindow<CodeGenerationWindow>(lineVM);

            // ShowDialog returns only after the window closes; only an explicit true result
            // continues, so false or null does nothing.
            var result = generationWindow.ShowDialog();
            if (result is true)
            {
                _dispatcherService.InvokeAsync(async () =>
                {
                    try
                    {
                        Executing.SafeInvoke(this);
                        var targetLine = lineVM.TargetLine;
                        // The caret lands on the target line at its first non-whitespace
                        // character. The line is then scrolled to the middle of the view, the
                        // selection is collapsed to the caret and focus returns to the editor.
                        view.Selection.CaretPosition = new(targetLine, view.GetViewLine(view.GetViewLine(0), targetLine).FirstNonWhitespaceCharacterIndex);
                        view.Scroller.ScrollLineToVisibleMiddle();
                        view.Selection.Collapse();
                        view.Focus();
                    }
                    catch (Exception exception)
                    {
                        Faulted?.SafeInvoke(this, new AnalyticsErrorEventArgs(exception.Message, exception.StackTrace, exception.GetErrorDetails()));
                    }
                });
            }
        }
    }
}
