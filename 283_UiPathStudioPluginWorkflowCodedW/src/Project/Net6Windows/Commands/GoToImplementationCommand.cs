/*
 * Navigates to the implementation of the symbol under the caret using the Omnisharp service,
 * choosing how to present the answer by how many locations come back. When none come back the
 * command ends quietly, and when several come back they are published to the project endpoint as a
 * find-implementations result list. Exactly one location moves the editor there: the caret is
 * placed directly when it is in the current file, otherwise the target file is opened through the
 * document service and the location selected. Files in ReadOnlyDocuments are opened read-only. All
 * of this runs queued on the dispatcher, with exceptions reported through Faulted.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

/// <inheritdoc/>
internal class GoToImplementationCommand : EditActionBase, IOmnisharpCommand
{
    private readonly IOmnisharpService _omnisharpService;
    private readonly IDispatcherService _dispatcherService;
    private readonly ICodeAnalysisService _codeAnalysisService;
    private readonly ICodeFileProjectEndpoint _projectEndpoint;
    private readonly ISimpleDocumentService _simpleDocumentService;
    private readonly ICodeEditorRepository _codeEditorRepository;
    /// <summary>
    /// Paths that are opened read-only when an implementation lands in them. The constructor fills
    /// it with exactly one entry, and nothing in this class adds to it later.
    /// </summary>
    private readonly HashSet<string> ReadOnlyDocuments = new HashSet<string>();
    /// <summary>
    /// File name combined with the execution install directory to form the single read-only path.
    /// </summary>
    private const string CodedWorkflowBaseClassFileName = "CodedWorkflow.cs";

    /// <summary>
    /// Initializes a new instance of the <see cref="GoToImplementationCommand"/> class.
    /// </summary>
    /// <param name="omnisharpService">Omnisharp Service.</param>
    /// <param name="dispatcherService">Dispatcher Service.</param>
    /// <param name="codeAnalysisService">Code Analysis Service.</param>
    /// <param name="codeFileProjectEndpoint">Code File Connector.</param>
    /// <param name="projectWrapper">Project Wrapper Service.</param>
    /// <param name="fileSystem">File System.</param>
    /// <param name="simpleDocumentService">Document Service.</param>
    /// <param name="codeEditorRepository">Code editor repository.</param>
    public GoToImplementationCommand(
        IOmnisharpService omnisharpService,
        IDispatcherService dispatcherService,
        ICodeAnalysisService codeAnalysisService,
        ICodeFileProjectEndpoint codeFileProjectEndpoint,
        IProjectWrapper projectWrapper,
        IFileSystem fileSystem,
        ISimpleDocumentService simpleDocumentService,
        ICodeEditorRepository codeEditorRepository)
        : base("GoToImplementationCommand")
    {
        _omnisharpService = omnisharpService;
        _dispatcherService = dispatcherService;
        _codeAnalysisService = codeAnalysisService;
        _projectEndpoint = codeFileProjectEndpoint;
        _simpleDocumentService = simpleDocumentService;
        _codeEditorRepository = codeEditorRepository;
        // The path is built once at construction, so the read-only check compares against the
        // install directory as it was reported at that moment.
        ReadOnlyDocuments.Add(fileSystem.Path.Combine(projectWrapper.GetExecutionInstallDirectory(), CodedWorkflowBaseClassFileName));
    }

    /// <inheritdoc/>
    public EventHandler Executing { get; set; }

    /// <inheritdoc/>
    public EventHandler<AnalyticsErrorEventArgs> Faulted { get; set; }

    /// <inheritdoc/>
    public override bool CanExecute(IEditorView view)
        => base.CanExecute(view) && _codeAnalysisService.IsModelInitialized;

    /// <inheritdoc/>
    public override void Execute(IEditorView view)
    {
        _dispatcherService.InvokeAsync(async () =>
        {
            try
            {
                Executing.SafeInvoke(this);

                // The request is addressed by the line and character of the start of the current
                // word range, so any caret position within an identifier asks about the same
                // symbol.
                var textRange = view.GetCurrentWordTextRange();

                var textPosition = view.CurrentSnapshot.OffsetToPosition(textRange.FirstOffset);

                var document = view.SyntaxEditor.Document;
                var wordValue = view.GetCurrentWordText();

                var request = new FindImplementationsRequest
                {
                    FileName = document.FileName,
                    Line = textPosition.Line,
                    Column = textPosition.Character,
                    ApplyChangesTogether = true,
                };

                var response = await _omnisharpService.FindImplementations(request);
                // A null or empty QuickFixes list means no implementation was found; the command
                // ends without navigating or raising Faulted.
                if (response.QuickFixes == null || response.QuickFixes.Count == 0)
                {
                    return;
                }

                // Two or more implementations are not navigated to. They are listed instead, each
                // line shifted by one as in the find-references results, and labelled with the
                // current word and the FindImplementations operation.
                if (response.QuickFixes.Count > 1)
                {
                    await _projectEndpoint.OnNewFindCodeReferencesAvailable(new CodedWorkflowFindAllReferencesEventArgs
                    {
                        Results = response.QuickFixes
                            .Select(x => new FindReferenceCodeSearchResult(x.FileName, x.Text, x.Line + 1, x.Column)).ToList(),
                        Search = wordValue,
                        Operation = CodeFindOperation.FindImplementations,
                    });

                    return;
                }

                // Here there is exactly one location. Its line and column are used as returned,
                // without the one-line shift applied to listed results.
                var quickFix = response.QuickFixes.First();
                // File names are compared with exact string equality, so only an identical path
                // counts as the current document and keeps the view in place.
                if (quickFix.FileName == document.FileName)
                {
                    // In the current file the caret is moved, the line scrolled to the middle of
                    // the view and focus returned to the editor, so no document is reopened.
                    view.Selection.CaretPosition = new TextPosition(new TextPosition(quickFix.Line, quickFix.Column, false), false);
                    view.Scroller.ScrollLineToVisibleMiddle();
                    view.Focus();
                }
                else
                {
                    // A target file is opened read-only only when its path is in
                    // ReadOnlyDocuments; every other file opens editable.
                    var inReadOnly = false;
                    if (ReadOnlyDocuments.Contains(quickFix.FileName))
                    {
                        inReadOnly = true;
                    }

                    await OpenDocument(quickFix.FileName, inReadOnly, quickFix.Line, quickFix.Column);
                }
            }
            catch (Exception ex)
            {
                Faulted?.SafeInvoke(this, new AnalyticsErrorEventArgs(ex.Message, ex.StackTrace, ex.GetErrorDetails()));
            }
        });
    }

    /// <summary>
    /// Opens the file through the document service. Only when TryOpenAsync reports success does it
    /// look up that file's editor by path and select the given position. A failed open leaves the
    /// caret where it was and reports no error.
    /// </summary>
    private async Task OpenDocument(string filePath, bool inReadOnly, int line, int column)
    {
        var opened = await _simpleDocumentService.TryOpenAsync(filePath, inReadOnly);
        if (opened)
        {
            var activeView = _codeEditorRepository.GetEditorByFilePath(filePath);

            activeView.SyntaxEditor.SelectLocation(new TextPosition(line, column, false));
        }
    }
}
