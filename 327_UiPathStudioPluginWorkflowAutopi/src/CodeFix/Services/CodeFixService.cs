/*
 * Produces AI-generated fixes for coded workflow files and writes them back into the editor.
 * GetFixSuggestion reads the current editor text on the dispatcher. It then hands off to
 * GetFixSuggestionForContent, which gathers project context (object model definitions, type
 * definitions two levels deep, target framework), sends one request through the base class's
 * _autopilotClient, and clears any returned code that has syntax errors. ApplySuggestion replaces
 * the whole editor document with the fixed code, opens the file first if asked, and saves it.
 * Exceptions inside GetFixSuggestionForContent and ApplySuggestion become an empty response or
 * false, not a throw.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.AddIn.Wpf;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Autopilot.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Services;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using IFileSystem=System.IO.Abstractions.IFileSystem;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Services;

/// <summary>
/// Responsible for retrieving fix suggestions and fixing coded workflows
/// </summary>
internal class CodeFixService : BaseGenerationService, ICodeFixService
{
    private readonly IFileSystem _fileSystem;

    private readonly IObjectModelService _objectModelService;
    
    private readonly IProjectWrapper _projectWrapper;
    /// <summary>
    /// Lazy, so the builder is created only when the first suggestion request reads Value.
    /// </summary>
    private readonly Lazy<ICodedTypeDefinitionBuilder> _typeDefinitionBuilder;
    private readonly Studio.Plugin.Workflow.CodedWorkflows.Services.ICodeEditorRepository _codeEditorRepository;
    private readonly IDispatcherService _dispatcherService;
    private readonly Studio.Plugin.Workflow.Services.Interfaces.ISimpleDocumentService _simpleDocumentService;
    private readonly IAutopilotAnalyticsService _analyticsService;

    public CodeFixService(
        IAutopilotClient autopilotClient,
        IFileSystem fileSystem,
        IObjectModelService objectModelService,
        IProjectWrapper projectWrapper,
        Lazy<ICodedTypeDefinitionBuilder> typeDefinitionBuilder,
        Studio.Plugin.Workflow.CodedWorkflows.Services.ICodeEditorRepository codeEditorRepository,
        IDispatcherService dispatcherService,
        Studio.Plugin.Workflow.Services.Interfaces.ISimpleDocumentService simpleDocumentService,
        IAutopilotAnalyticsService analyticsService,
        IProfile profile) : base(autopilotClient, profile)
    {
        _fileSystem = fileSystem;
        _objectModelService = objectModelService;
        _projectWrapper = projectWrapper;
        _typeDefinitionBuilder = typeDefinitionBuilder;
        _codeEditorRepository = codeEditorRepository;
        _dispatcherService = dispatcherService;
        _simpleDocumentService = simpleDocumentService;
        _analyticsService = analyticsService;
    }

    /// <summary>
    /// The same key that ServiceRegistry checks before registering the real services.
    /// </summary>
    public override string FeatureFlag => "EnableCodeFix";

    public async Task<bool> ApplySuggestion(CodeFixResponseModel fixSuggestion, CodeFixSuggestionData suggestionData,
        bool openDocument = false)
    {
        // The whole apply runs through the dispatcher because it looks up editors, edits their
        // documents and saves them; the bool returned by the inner lambda becomes this method's
        // result.
        return await _dispatcherService.InvokeAsync<bool>(async () =>
        {
            try
            {
                var editorWrapper = _codeEditorRepository.GetEditorByFilePath(suggestionData.CodeSourceFilePath);
                // The file is opened only if no editor is open for it and the caller opted in. A
                // failed open leaves editorWrapper null, so the method returns false.
                if (editorWrapper == null && openDocument)
                {
                    var isOpened =await _simpleDocumentService.TryOpenAsync(suggestionData.CodeSourceFilePath, false);
                    if (isOpened)
                    {
                        editorWrapper = _codeEditorRepository.GetEditorByFilePath(suggestionData.CodeSourceFilePath);
                    }
                }

                if (editorWrapper == null)
                {
                    return false;
                }

                var document = editorWrapper.Document;
                var lastLine = document.CurrentSnapshot.Lines.Count - 1;
                var lastChange = new Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.TextChange
                {
                    NewText = fixSuggestion.FixedCode,
                    StartLine = 0,
                    StartColumn = 0,
                    EndLine = document.CurrentSnapshot.Lines.Count - 1,
                    EndColumn = document.CurrentSnapshot.Lines[lastLine].EndOffset
                };

                // The single change is passed as a one-element collection expression.
                CodedWorkflowsProjectUtilities.ApplyChangesToDocument(document, [lastChange]);

                //  If we don't save the file, some changes might be lost
                await _simpleDocumentService.SaveDocument(suggestionData.CodeSourceFilePath);
                return true;
            }
            catch
            {
                // Any exception from opening, editing or saving yields false, so callers never see
                // it thrown.
                return false;
            }
        });
    }

    public async Task<CodeFixResponseModel> GetFixSuggestion(CodeFixSuggestionData suggestionData, 
        List<CodeErrorModel> errors, CancellationToken ct = default)
    {
        // Filled inside the dispatcher lambda; that call is awaited before fileContent is read, so
        // the read sees the snapshot text.
        var fileContent = string.Empty;

        await _dispatcherService.InvokeAsync(async () =>
        {
            var editor = _codeEditorRepository.GetEditorByFilePath(suggestionData.CodeSourceFilePath);
            var editorDocument = editor.Document;
            fileContent = editorDocument.CurrentSnapshot.Text;
        });

        return await GetFixSuggestionForContent(fileContent, suggestionData, errors, ct);
    }

    public async Task<CodeFixResponseModel> GetFixSuggestionForContent(string fileContent, CodeFixSuggestionData suggestionData, List<CodeErrorModel> errors, CancellationToken ct = default)
    {
        try
        {
            // ct is passed on, so cancellation reaches the object extraction as well as the later
            // request.
            var objectModelDtos = await _objectModelService.ExtractObjectDefinitions(ct, useTestManagementLibrary: true, includeOrchestrationObjects: false);

            // Type context is built from the file path (not from fileContent), with inherited
            // members and related types out to depth 2.
            string typeDefinitions = await _typeDefinitionBuilder.Value
                .FromPath(suggestionData.CodeSourceFilePath)
                .WithInheritedMembers()
                .WithRelatedTypeDefinitions(2)
                .Build();

            // CorrelationId comes from suggestionData, which ties this request to the card's
            // analytics events that use the same id.
            CodeFixRequestModel request = new()
            {
                CurrentCode = fileContent,
                Errors = errors,
                Objects = objectModelDtos,
                TargetFramework = _projectWrapper.GetTargetFramework().ToString(),
                TypeDefinitions = typeDefinitions,
                CorrelationId = suggestionData.CorrelationId
            };

            // Request fix suggestion from Autopilot
            var result = await _autopilotClient.RequestAsync
                <CodeFixRequestModel, CodeFixResponseModel>(request, AutopilotClientConstants.DefaultRequestTimeout,ct);

            // Code that does not parse is cleared, but the response and its Reasoning are still
            // returned; the card treats empty FixedCode as having no auto-fix while still showing
            // the reasoning.
            if (HasErrors(result.FixedCode))
            {
                result.FixedCode = string.Empty;
                return result;
            }

            return result;
        }
        catch (Exception ex)
        {
            // Any failure, including cancellation through ct, is traced and turned into an empty
            // response object.
            ex.Trace();
            return new CodeFixResponseModel();
        }
    }

    /// <summary>
    /// Checks syntax only, since no compilation is built, so semantic errors such as unknown types
    /// pass. Example: "class A {" yields a missing-brace error, so the result is true. An exception
    /// thrown while parsing also counts as an error.
    /// </summary>
    private bool HasErrors(string fixedCode)
    {
        try
        {
            var newCode = SyntaxFactory.ParseSyntaxTree(fixedCode, path: "");
            var errors = newCode.GetDiagnostics();

            if (errors.Any(d => d.Severity == DiagnosticSeverity.Error))
            {
                return true;
            }
        }
        catch (Exception ex)
        {
            return true;
        }

        return false;
    }
}
