/*
 * Runs a single OmniSharp code action, chosen by the caller, at a stored line and column, and
 * applies the resulting text edits itself. The caller sets OmniSharpCodeAction, Line and Column
 * before Execute. Execute queues all the work on the dispatcher. That work saves every document,
 * asks OmniSharp for the changes without letting it apply them, and writes each modified file's
 * edits into that file's editor, opening the file first when no editor has it. Finally it closes
 * the editor's context menu.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

using System;

using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

public class ExecuteIssueCommand : EditActionBase
{
    private readonly IOmnisharpService _omnisharpService;
    private readonly IDispatcherService _dispatcherService;
    private readonly ISimpleDocumentService _simpleDocumentService;
    private readonly ICodeEditorRepository _codeEditorRepository;

    /// <summary>
    /// Read when Execute runs, not at construction. Only its Identifier is sent to OmniSharp.
    /// </summary>
    internal OmniSharpCodeAction OmniSharpCodeAction { get; set; }
    internal int Line { get; set; }
    internal int Column { get; set; }

    internal ExecuteIssueCommand(
        IOmnisharpService omnisharpService,
        IDispatcherService dispatcherService,
        ISimpleDocumentService simpleDocumentService,
        ICodeEditorRepository codeEditorRepository) : base(nameof(ExecuteIssueCommand))
    {
        _omnisharpService = omnisharpService;
        _dispatcherService = dispatcherService;
        _simpleDocumentService = simpleDocumentService;
        _codeEditorRepository = codeEditorRepository;
    }

    public override void Execute(IEditorView view)
    {
             // The task returned by InvokeAsync is not awaited, so Execute returns before the code
             // action has run.
             _dispatcherService.InvokeAsync(async () =>
            {
            var fileName = view.SyntaxEditor.Document.FileName;
            // ApplyTextChanges false asks the server to return the edits rather than write them.
            // WantsTextChanges makes the response carry them, and the loop below applies them.
            var req = new RunCodeActionRequest
            {
                Line = Line,
                Column = Column,
                Identifier = OmniSharpCodeAction.Identifier,
                ApplyChangesTogether = true,
                FileName = fileName,
                WantsTextChanges = true,
                ApplyTextChanges = false,
                WantsAllCodeActionOperations = true
            };
                // All open documents are saved first, so the server computes the action against
                // the text the user sees.
                await _simpleDocumentService.SaveAll();
            var response = await _omnisharpService.RunCodeAction(req);
            // A null Changes collection is treated as empty, so nothing is applied and only the
            // context menu closes.
            var availableChanges = response.Changes ?? Array.Empty<ModifiedFileResponse>();
            foreach (var modifyTypeResponse in availableChanges)
            {
                // Only modified files get edits applied. Opened and renamed files are skipped.
                if (modifyTypeResponse.ModificationType == FileModificationType.Modified)
                {
                    var syntaxEditor = _codeEditorRepository.GetEditorByFilePath(modifyTypeResponse.FileName)?.SyntaxEditor;
                    var newDocument = syntaxEditor?.Document;
                    // The target file has no editor, or that editor has no document.
                    if (syntaxEditor is null || newDocument is null)
                    {
                        // This is queued without awaiting. Edits for files that must be opened
                        // first are applied after the loop and after the context menu closes.
                        _ = _dispatcherService.BeginInvokeAsync(async () =>
                        {
                            // Edits are applied only if opening succeeds; otherwise that file's
                            // changes are dropped.
                            if (await _simpleDocumentService.TryOpenAsync(modifyTypeResponse.FileName, false))
                            {
                                newDocument = _codeEditorRepository.GetEditorByFilePath(modifyTypeResponse.FileName)?.Document;
                                syntaxEditor = _codeEditorRepository.GetEditorByFilePath(modifyTypeResponse.FileName)?.SyntaxEditor ?? syntaxEditor;
                                CodedWorkflowsProjectUtilities.ApplyChangesToView(syntaxEditor, modifyTypeResponse.Changes);
                            }
                        });
                    }
                    else
                    {
                        CodedWorkflowsProjectUtilities.ApplyChangesToView(syntaxEditor, modifyTypeResponse.Changes);
                    }
                }
            }

            // Closes the context menu that offered the action, once the edits for already open
            // files are in place.
            view.SyntaxEditor.ContextMenu.IsOpen = false;
          });

    }
}
