/*
 * Finds every usage of the symbol under the caret through the Omnisharp service and hands the
 * results to the project endpoint for display. Execute queues the whole lookup on the dispatcher,
 * so it returns before the search finishes. Inside the queued work the Executing handler fires
 * first, and any exception thrown is routed to Faulted instead of escaping. CanExecute keeps the
 * command disabled until the code analysis model is initialized.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

/// <inheritdoc/>
internal class FindAllReferencesCommandAction : EditActionBase, IOmnisharpCommand
{
    private readonly IDispatcherService _dispatcherService;
    private readonly IOmnisharpService _omnisharpService;
    private readonly ICodeFileProjectEndpoint _projectEndpoint;
    private readonly ICodeAnalysisService _codeAnalysisService;

    /// <summary>
    /// Initializes a new instance of the <see cref="FindAllReferencesCommandAction"/> class.
    /// </summary>
    /// <param name="dispatcherService">Dispatcher Service.</param>
    /// <param name="omnisharpService">Omnisharp Service.</param>
    /// <param name="projectEndpoint">Project Endpoint.</param>
    /// <param name="codeAnalysisService">Code Analysis Service.</param>
    public FindAllReferencesCommandAction(
        IDispatcherService dispatcherService, IOmnisharpService omnisharpService, ICodeFileProjectEndpoint projectEndpoint, ICodeAnalysisService codeAnalysisService)
        : base("FindAllReferencesCommandAction")
    {
        _dispatcherService = dispatcherService;
        _omnisharpService = omnisharpService;
        _projectEndpoint = projectEndpoint;
        _codeAnalysisService = codeAnalysisService;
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

                // The position sent to Omnisharp is the start of the current word's range, not the
                // caret, so a caret anywhere inside an identifier resolves to the same symbol.
                var textRange = view.GetCurrentWordTextRange();
                var document = view.SyntaxEditor.Document;
                var wordValue = view.GetCurrentWordText();

                // With no document or an empty current word there is nothing to look up, so the
                // work ends silently without publishing results or raising Faulted.
                if (document == null || wordValue.IsNullOrEmpty())
                {
                    return;
                }

                // The offset is converted to a line and character pair because the request is
                // addressed by Line and Column rather than by offset.
                var textPosition = view.CurrentSnapshot.OffsetToPosition(textRange.FirstOffset);

                // OnlyThisFile and ExcludeDefinition are both false, so usages across the project
                // are requested and the definition site itself is included in the list.
                var request = new FindUsagesRequest
                {
                    FileName = document.FileName,
                    Line = textPosition.Line,
                    Column = textPosition.Character,
                    OnlyThisFile = false,
                    ExcludeDefinition = false,
                    ApplyChangesTogether = true,
                };

                var response = await _omnisharpService.FindUsages(request);
                // A null QuickFixes collection is replaced with an empty list, so a lookup with no
                // hits still publishes an empty result set instead of throwing.
                response.QuickFixes ??= new List<SymbolLocation>();

                var results = response.QuickFixes
                    .Where(x => !x.FileName.IsSourceLink())
                    .Select(x => new FindReferenceCodeSearchResult(x.FileName, x.Text, x.Line + 1, x.Column))
                    .ToList();
                // The word text under the caret is passed as the search label, together with the
                // FindAllReferences operation.
                await _projectEndpoint.OnNewFindCodeReferencesAvailable(new CodedWorkflowFindAllReferencesEventArgs
                {
                    Results = results,
                    Search = wordValue,
                    Operation = CodeFindOperation.FindAllReferences,
                });
            }
            catch (Exception ex)
            {
                Faulted?.SafeInvoke(this, new AnalyticsErrorEventArgs(ex.Message, ex.StackTrace, ex.GetErrorDetails()));
            }
        });
    }
}
