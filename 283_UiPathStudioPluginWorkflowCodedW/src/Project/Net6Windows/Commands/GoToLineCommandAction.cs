/*
 * Moves the caret to a line chosen in a modal go-to-line dialog. Execute builds the dialog's view
 * model from the current view and shows the dialog synchronously. Only when the dialog closes with
 * a true result is the caret move queued on the dispatcher; cancelling does nothing, and Executing
 * is not raised in that case. With no CanExecute override, availability is left to the base class.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.ProjectItems.Views;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

/// <inheritdoc/>
internal class GoToLineCommandAction : EditActionBase, IOmnisharpCommand
{
    private readonly IWindowFactory _windowDirectory;
    private readonly IDispatcherService _dispatcherService;
    private readonly Func<IEditorView, IGoToLineDialogViewModel> _viewModelFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="GoToLineCommandAction"/> class.
    /// </summary>
    public GoToLineCommandAction(IWindowFactory windowFactory, IDispatcherService dispatcherService, Func<IEditorView, IGoToLineDialogViewModel> viewModelFactory)
        : base("GoToLineCommandAction")
    {
        _windowDirectory = windowFactory;
        _dispatcherService = dispatcherService;
        _viewModelFactory = viewModelFactory;
    }

    /// <inheritdoc/>
    public EventHandler Executing { get; set; }

    /// <inheritdoc/>
    public EventHandler<AnalyticsErrorEventArgs> Faulted { get; set; }

    /// <inheritdoc/>
    public override void Execute(IEditorView view)
    {
        var lineVM = _viewModelFactory(view);

        if (_windowDirectory.CreateWindow<GoToLineDialog>(lineVM)
                .ShowDialog() is true)
        {
            _dispatcherService.InvokeAsync(async () =>
            {
                try
                {
                    Executing.SafeInvoke(this);

                    // TargetLine is the one-based number typed by the user, so "12" becomes index
                    // 11. Text that int.Parse rejects throws inside the try and is reported
                    // through Faulted without moving the caret.
                    var lineNo = int.Parse(lineVM.TargetLine) - 1;
                    // The caret lands on the first non-whitespace character of the target line
                    // rather than column zero, so on an indented line it sits at the start of the
                    // code.
                    view.Selection.CaretPosition =
                        new(lineNo, view.GetViewLine(view.GetViewLine(0), lineNo).FirstNonWhitespaceCharacterIndex,
                            false);
                    view.Scroller.ScrollLineToVisibleMiddle();
                    view.Focus();
                }
                catch (Exception ex)
                {
                    Faulted?.SafeInvoke(this, new AnalyticsErrorEventArgs(ex.Message, ex.StackTrace, ex.GetErrorDetails()));
                }
            });
        }
    }
}
