/*
 * Drives a code generation command for one coded workflow file. The path-based overload looks up
 * the open editor through the dispatcher service and passes its document to the document-based
 * overload. That overload marks the project busy under a fresh scope id, saves the file, runs a
 * CodeGenerationRequest built from the injected services, formats the whole document through the
 * Omnisharp service, and writes the outcome to the output log. An exception from any step inside
 * the try is logged as an error rather than rethrown, and the busy scope is released on both
 * paths.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Plugin.Workflow.BusyService;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;
using ActiproSoftware.Text;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services;

internal class CodeGenerationService : ICodeGenerationService
{
    private readonly IApiBusyServiceProjectService _busyService;
    private readonly ISimpleDocumentService _simpleDocumentService;
    private readonly DesignTimeAssemblyCompilationCache _designTimeAssemblyCache;
    private readonly ICloudApiClient _apiClient;
    private readonly IOutputLoggerService _outputLoggerService;
    private readonly IOmnisharpService _omnisharpService;
    /// <summary>
    /// May be null because the constructor parameter is optional; it is handed to each
    /// CodeGenerationRequest as is.
    /// </summary>
    private readonly IObjectBrowserWorkflowService _objectBrowserWorkflowService;
    private readonly ICodeEditorRepository _codeEditorRepository;
    private readonly ICodeGenerationParser _codeGenerationParser;
    private readonly IDispatcherService _dispatcherService;

    private readonly IConnectionSettingsService _connectionSettingsService;

    public CodeGenerationService(IApiBusyServiceProjectService busyService,
        ISimpleDocumentService simpleDocumentService,
        DesignTimeAssemblyCompilationCache designTimeAssemblyCache,
        ICloudApiClient apiClient,
        IOutputLoggerService outputLoggerService,
        IOmnisharpService omnisharpService,
        IConnectionSettingsService connectionSettingsService,
        ICodeEditorRepository codeEditorRepository,
        ICodeGenerationParser codeGenerationParser,
        IDispatcherService dispatcherService,
        IObjectBrowserWorkflowService objectBrowserWorkflowService = null)
    {
        _busyService = busyService;
        _simpleDocumentService = simpleDocumentService;
        _designTimeAssemblyCache = designTimeAssemblyCache;
        _apiClient = apiClient;
        _outputLoggerService = outputLoggerService;
        _omnisharpService = omnisharpService;
        _objectBrowserWorkflowService = objectBrowserWorkflowService;
        _connectionSettingsService = connectionSettingsService;
        _codeEditorRepository = codeEditorRepository;
        _codeGenerationParser = codeGenerationParser;
        _dispatcherService = dispatcherService;
    }

    public async Task GenerateCode(CodeGenerationOptions options,
        CancellationToken cancellationToken = default)
    {
        await _dispatcherService.InvokeAsync(async () =>
        {
            // Dereferences the editor returned for options.FilePath without a check, so an editor
            // must already be registered for that path; this lookup runs outside the try of the
            // other overload, so a failure here is not logged as a failed command.
            var editorDocument = _codeEditorRepository.GetEditorByFilePath(options.FilePath).Document;

            await GenerateCode(editorDocument, options, cancellationToken);
        });
    }

    public async Task GenerateCode(IEditorDocument editorDocument,
        CodeGenerationOptions options,
        CancellationToken cancellationToken = default)
    {
        // A new id per call pairs this call's Begin with its own DisposeBusyScope, so overlapping
        // commands release only their own busy scope.
        var scopeId = Guid.NewGuid().ToString();
        // Logged before the try, so the "issued" entry appears even when every later step fails.
        LogCommandIssued();

        try
        {
            // Begin is inside the try, so if it throws the finally block still disposes the scope
            // id.
            await _busyService.Begin(strings.CodeGeneration_GeneratingCode, scopeId);
            // The file is saved before the request is built from the same editor document.
            await _simpleDocumentService.SaveDocument(editorDocument.FileName);
            
            var codeGenerationRequest = new CodeGenerationRequest(
                editorDocument,
                options,
                _designTimeAssemblyCache,
                _codeGenerationParser,
                _connectionSettingsService,
                _apiClient,
                _objectBrowserWorkflowService);

            // The cancellation token reaches only the request run; saving, formatting and logging
            // ignore it.
            var codeChanges = await codeGenerationRequest.Run(cancellationToken);
            await FormatDocument(editorDocument);
            LogSuccessfulCommand(options, codeChanges, codeChanges.RawCode);
        }
        catch (Exception e)
        {
            // Catches every exception, cancellation included, and logs only its message, so
            // callers always get a completed task and must read the output log to learn of a
            // failure.
            LogFailedCommand(options, e.Message);
        }
        finally
        {
            await _busyService.DisposeBusyScope(scopeId);
        }
    }

    private async Task FormatDocument(IEditorDocument document)
    {
        // Saves the editor's current content again before formatting; the first save took place
        // before the generation request ran.
        await _simpleDocumentService.SaveDocument(document.FileName);
        // Formats from line 0, column 0 to the end of the last line, which covers the whole
        // document.
        var lastLine = document.CurrentSnapshot.Lines[document.CurrentSnapshot.Lines.Count - 1];
        // The buffer holds the in-memory snapshot text, so the server formats exactly what the
        // editor holds, and the returned edits are applied one at a time rather than as a single
        // change.
        var format = await _omnisharpService.FormatRange(new FormatRangeRequest
        {
            ApplyChangesTogether = false,
            Line = 0,
            Column = 0,
            // for the end of the file
            EndLine = lastLine.Index,
            EndColumn = lastLine.EndOffset - lastLine.StartOffset,
            Buffer = document.CurrentSnapshot.Text,
            FileName = document.FileName
        });

        CodedWorkflowsProjectUtilities.ApplyChangesToDocument(document, format.Changes);
    }

    private void LogCommandIssued()
    {
        _outputLoggerService.Log(new LogEventArgs(DateTime.Now, strings.CodeGeneration_LogMessage_Issued, LogLevel.Info)
            {FormattedMessage = strings.WaitingForResponse});
    }

    private void LogSuccessfulCommand(CodeGenerationOptions options, CodeGenerationChanges changes, string output)
    {
        // Turns each directive into its bare namespace by removing "using " and ";", for example
        // "using System.IO;" becomes "System.IO".
        var usingsList = changes.AdditionalUsingDirectives.Select(import => import.ToString().Replace("using ", "").Replace(";", "")).ToList();
        var lineToInsertCode = options.Line + usingsList.Count + 1;
        var newUsingsMessage = usingsList.Count == 0
            ? string.Format(strings.CodeGeneration_LogMessage_Success, options.FilePath, lineToInsertCode)
            : string.Format(
                strings.CodeGeneration_LogMessage_Success_NewUsings, options.FilePath, lineToInsertCode,
                usingsList.Count, string.Join(",", usingsList));

        // Success and failure both use the CodeGeneration_Result template, filling it with the
        // output text first and the prompt second.
        var formattedMessage = string.Format(
            strings.CodeGeneration_Result,
            output,
            options.PromptText);
        _outputLoggerService.Log(new LogEventArgs(DateTime.Now, newUsingsMessage, LogLevel.Info)
            {FormattedMessage = formattedMessage});
    }

    private void LogFailedCommand(CodeGenerationOptions options, string output)
    {
        var shortMessage = string.Format(
            strings.CodeGeneration_LogMessage_Failure, options.FilePath, options.Line + 1);

        var formattedMessage = string.Format(
            strings.CodeGeneration_Result,
            output,
            options.PromptText);
        _outputLoggerService.Log(new LogEventArgs(DateTime.Now, shortMessage, LogLevel.Error)
            {FormattedMessage = formattedMessage});
    }
}
