/*
 * Reformats the whole document in the active editor through the Omnisharp service and writes the
 * returned edits back into it. Execute queues the work on the dispatcher. The queued work raises
 * Executing, saves the file, requests formatting for a range from the first character to the end
 * of the last line, then applies the changes. CanExecute refuses read-only documents and waits for
 * the code analysis model to be initialized. Any exception in the queued work is reported through
 * Faulted.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

/// <inheritdoc/>
internal class FormatDocumentCommandAction : EditActionBase, IOmnisharpCommand
{
    private readonly IOmnisharpService _omnisharpService;
    private readonly IDispatcherService _dispatcherService;
    private readonly ISimpleDocumentService _simpleDocumentService;
    private readonly ICodeAnalysisService _codeAnalysisService;

    /// <summary>
    /// Initializes a new instance of the <see cref="FormatDocumentCommandAction"/> class.
    /// </summary>
    /// <param name="omnisharpService">Omnisharp Service.</param>
    /// <param name="dispatcherService">Dispatcher Service.</param>
    /// <param name="simpleDocumentService">Document Service.</param>
    /// <param name="codeAnalysisService">Code Analysis Service.</param>
    public FormatDocumentCommandAction(IOmnisharpService omnisharpService, IDispatcherService dispatcherService, ISimpleDocumentService simpleDocumentService, ICodeAnalysisService codeAnalysisService)
        : base("FormatDocumentCommandAction")
    {
        _omnisharpService = omnisharpService;
        _dispatcherService = dispatcherService;
        _simpleDocumentService = simpleDocumentService;
        _codeAnalysisService = codeAnalysisService;
    }

    /// <inheritdoc/>
    public EventHandler Executing { get; set; }

    /// <inheritdoc/>
    public EventHandler<AnalyticsErrorEventArgs> Faulted { get; set; }

    /// <inheritdoc/>
    public override bool CanExecute(IEditorView view)
        => base.CanExecute(view) && !view.SyntaxEditor.Document.IsReadOnly && _codeAnalysisService.IsModelInitialized;

    /// <inheritdoc/>
    public override void Execute(IEditorView view)
    {
        _dispatcherService.InvokeAsync(async () =>
        {
            try
            {
                Executing.SafeInvoke(this);
                // The save is awaited before the request is built, so a failing save goes to the
                // catch block and no formatting is requested or applied.
                await _simpleDocumentService.SaveDocument(view.SyntaxEditor.Document.FileName);
                // The last snapshot line fixes the end of the range; Lines.Count - 1 is the
                // zero-based index of that line.
                var lastLine = view.CurrentSnapshot.Lines[view.CurrentSnapshot.Lines.Count - 1];
                // EndColumn is the length of the last line, taken as its end offset minus its
                // start offset. A last line starting at offset 120 and ending at 135 gives column
                // 15, so the range ends after its last character. The current snapshot text is
                // sent as the buffer along with the file name.
                var result = await _omnisharpService.FormatRange(new FormatRangeRequest
                {
                    ApplyChangesTogether = false,
                    Line = 0,
                    Column = 0,
                    EndLine = view.CurrentSnapshot.Lines.Count - 1,
                    EndColumn = lastLine.EndOffset - lastLine.StartOffset,
                    Buffer = view.SyntaxEditor.Document.CurrentSnapshot.Text,
                    FileName = view.SyntaxEditor.Document.FileName,
                });

                // The edits come back as changes rather than as whole new text and are applied to
                // the live document, so the editor content is updated in place.
                view.SyntaxEditor.Document.ApplyChangesToDocument(result.Changes);
            }
            catch (Exception ex)
            {
                Faulted?.SafeInvoke(this, new AnalyticsErrorEventArgs(ex.Message, ex.StackTrace, ex.GetErrorDetails()));
            }
        });
    }
}
