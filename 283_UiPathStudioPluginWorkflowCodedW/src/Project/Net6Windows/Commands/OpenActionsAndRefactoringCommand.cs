/*
 * Shows a context menu of the code actions an OmniSharp service offers at the caret word, or at a
 * range set beforehand. Execute resolves the range to line and character positions on the calling
 * thread. It then queues async work on the dispatcher. That work requests code actions for the
 * current buffer, rebuilds the editor's context menu with one item per action, and opens the menu
 * beside the word. SetCustomSnapshotRange has to be called before Execute, and its range is
 * consumed by that one call. Executing is raised before the request, and any exception in the
 * queued work is passed to Faulted.
 */
using System;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Tags;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

internal class OpenActionsAndRefactoringCommand : EditActionBase, IOmnisharpCommand
{
    private readonly IOmnisharpService _omnisharpService;
    private readonly ICodeEditorCommands _codeEditorCommands;
    private readonly IDispatcherService _dispatcherService;
    private readonly ISimpleDocumentService _simpleDocumentService;
    private readonly ICodeEditorRepository _codeEditorRepository;
    private readonly ICodeAnalysisService _codeAnalysisService;

    /// <summary>
    /// Deleted is the marker for "no custom range"; while the field holds it, Execute uses the word
    /// at the caret instead.
    /// </summary>
    private TextSnapshotRange _textSnapshotRange = TextSnapshotRange.Deleted;

    public OpenActionsAndRefactoringCommand(
        IOmnisharpService omnisharpService,
        ICodeEditorCommands codeEditorCommands,
        IDispatcherService dispatcherService,
        ICodeEditorRepository codeEditorRepository,
        ISimpleDocumentService simpleDocumentService,
        ICodeAnalysisService codeAnalysisService) : base(nameof(OpenActionsAndRefactoringCommand))
    {
        _omnisharpService = omnisharpService;
        _codeEditorCommands = codeEditorCommands;
        _dispatcherService = dispatcherService;
        _simpleDocumentService = simpleDocumentService;
        _codeEditorRepository = codeEditorRepository;
        _codeAnalysisService = codeAnalysisService;
    }

    public EventHandler Executing { get; set; }

    public EventHandler<AnalyticsErrorEventArgs> Faulted { get; set; }

    /// <summary>
    /// A one-shot override: Execute reads this value once and then resets it to Deleted, so a range
    /// set here applies only to the next Execute.
    /// </summary>
    public void SetCustomSnapshotRange(TextSnapshotRange textSnapshotRange) => _textSnapshotRange = textSnapshotRange;

    public override bool CanExecute(IEditorView view) => base.CanExecute(view)
        && !view.SyntaxEditor.Document.IsReadOnly
        && _codeAnalysisService.IsModelInitialized;

    public override void Execute(IEditorView view)
    {
        var documentPath = view.CurrentSnapshot.Document.FileName;

        // The code-action request identifies the document by FileName, so an unnamed document ends
        // the command without doing anything.
        if (documentPath == null)
        {
            return;
        }

        // Any open quick-info session is closed before the code-action menu is built.
        view.SyntaxEditor.Document.Language.GetService<ExtendedCSharpQuickInfoProvider>().CloseOpenSeesion();

        // The range and positions are taken before the work is queued, so the reset of
        // _textSnapshotRange at the end of Execute cannot change them.
        var wordRange = _textSnapshotRange.IsDeleted ? view.GetCurrentWordTextRange() : _textSnapshotRange;
        var startPosition = view.SyntaxEditor.Document.CurrentSnapshot.OffsetToPosition(wordRange.StartOffset);
        var endPosition = view.SyntaxEditor.Document.CurrentSnapshot.OffsetToPosition(wordRange.EndOffset);

        _dispatcherService.BeginInvokeAsync(async () =>
        {
            try
            {
                Executing.SafeInvoke(this);

                // The whole current snapshot text goes with the request, so unsaved edits are
                // seen; only the start of the range supplies the line and column.
                var response = await _omnisharpService.GetCodeActions(new()
                {
                    Line = startPosition.Line,
                    Column = startPosition.Character,
                    ApplyChangesTogether = true,
                    Buffer = view.SyntaxEditor.Document.CurrentSnapshot.Text,
                    FileName = documentPath,
                });

                // Returning here, before the menu is cleared, leaves the existing context-menu
                // items untouched and opens no menu.
                if (response.CodeActions.Any() == false)
                {
                    return;
                }

                view.SyntaxEditor.ContextMenu.Items.Clear();

                foreach (var codeAction in response.CodeActions)
                {
                    // Each action gets its own command, which carries that action and the same
                    // start line and column used in the request.
                    var command = new ExecuteIssueCommand(_omnisharpService, _dispatcherService, _simpleDocumentService, _codeEditorRepository)
                    {
                        OmniSharpCodeAction = codeAction,
                        Column = startPosition.Character,
                        Line = startPosition.Line,
                    };

                    // The binding is added to the editor, which each menu item also names as its
                    // CommandTarget.
                    view.SyntaxEditor.CommandBindings.Add(command.CreateCommandBinding());
                    view.SyntaxEditor.ContextMenu.Items.Add(MenuItem(codeAction.Name, view.SyntaxEditor, command));
                }

                // The menu is anchored at the bounds of the range's first character, converted out
                // of text-area coordinates and then shifted by an amount scaled by zoom; at
                // ZoomLevel 1.5 that is 15 to the right and 30 down.
                var rect = view.GetCharacterBounds(wordRange.FirstOffset).Rect;
                var placementRect = view.TransformFromTextArea(rect);
                placementRect.X += 10 * view.SyntaxEditor.ZoomLevel;
                placementRect.Y += 20 * view.SyntaxEditor.ZoomLevel;

                view.SyntaxEditor.ContextMenu.PlacementTarget = view.SyntaxEditor;
                view.SyntaxEditor.ContextMenu.PlacementRectangle = placementRect;
                // With RelativePoint and the editor as PlacementTarget, the rectangle's position
                // is read relative to the editor.
                view.SyntaxEditor.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint;
                view.SyntaxEditor.ContextMenu.IsOpen = true;
            }
            catch (Exception ex)
            {
                // Failures in the request or while building the menu are reported with message,
                // stack trace and details instead of being rethrown out of the dispatcher work.
                Faulted?.SafeInvoke(this, new(ex.Message, ex.StackTrace, ex.GetErrorDetails()));
            }
        });

        _textSnapshotRange = TextSnapshotRange.Deleted;
    }

    /// <summary>
    /// Builds a WPF menu item with the action name as header, routing its command to the given
    /// editor.
    /// </summary>
    private System.Windows.Controls.MenuItem MenuItem(string text, SyntaxEditor syntaxEditor, System.Windows.Input.ICommand command)
    {
        var contextMenuItem = new System.Windows.Controls.MenuItem();
        contextMenuItem.Header = text;
        contextMenuItem.CommandTarget = syntaxEditor;
        contextMenuItem.Command = command;

        return contextMenuItem;
    }
}
