/*
 * Keeps an in-memory analysis model, made of semantic highlight classifications and quick fixes
 * per document, in step with an OmniSharp server. When OmniSharp starts, the service builds a
 * workspace from the gathered assembly locations and fills the model from the project files. Only
 * then does it subscribe to published-assembly additions and removals, which add or remove
 * metadata references and re-analyze open editors after delays. Per-document updates go through
 * UpdateModelForDocumentAsync, which is debounced, serialized by a semaphore and raises
 * OmnisharpModelUpdated. Editors read classifications through ClassifyToken, and
 * QueueParseIfModelIsDirty reparses when the shared _hasModelChanged flag is set or the errors
 * differ.
 */
using System.IO;
using System.Collections.Concurrent;
using System.IO.Abstractions;
using System.Reflection;
using System.Runtime.CompilerServices;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using System.Timers;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Classifiers;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Shared.Assemblies;
using SemanticHighlightRequest = UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2.SemanticHighlightRequest;
using SemanticHighlightSpan = UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2.SemanticHighlightSpan;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Analysis;

internal class CodeAnalysisService : ICodeAnalysisService
{
    private readonly IOmnisharpService _omnisharpService;
    private readonly IFileSystem _fileSystem;
    private readonly IProjectWrapper _projectWrapper;
    private readonly ISyntaxService _syntaxService;
    private readonly IProjectAssemblyContainer _projectAssemblyContainer;
    private readonly IOutputLoggerService _outputLogger;
    private readonly IDispatcherService _dispatcherService;
    private readonly ICodeEditorRepository _codeEditorRepository;
    /// <summary>
    /// One-shot 25 ms timer used as a debounce window: while it is enabled,
    /// UpdateModelForDocumentAsync returns without analyzing.
    /// </summary>
    private readonly System.Timers.Timer _debounceTimer = new System.Timers.Timer { AutoReset = false, Interval = 25 };
    /// <summary>
    /// Allows one analysis body at a time, so highlight and quick-fix updates for different
    /// documents never interleave.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
    public event AsyncEventHandler<OmnisharpUpdatedEventArgs> OmnisharpModelUpdated;

    /// <summary>
    /// Assembly paths last sent to OmniSharp; the add and remove handlers diff against this to find
    /// what changed.
    /// </summary>
    private string[] _omnisharpPublishedAssemblies = Array.Empty<string>();
    /// <summary>
    /// Dirty flag shared by all documents: set by model updates and forced re-analysis, reported in
    /// OmnisharpModelUpdated, and cleared only when QueueParseIfModelIsDirty queues a parse.
    /// </summary>
    private bool _hasModelChanged;
    /// <summary>
    /// Serializes the assembly add and remove handlers. It is taken on the event thread and
    /// released either in the dispatched callback's finally or in the no-change branch, so it spans
    /// the asynchronous OmniSharp reference call.
    /// </summary>
    private readonly SemaphoreSlim _assemblyChangedMutex = new SemaphoreSlim(1);

    public CodeAnalysisService(
        IOmnisharpService omnisharpService,
        IFileSystem fileSystem,
        IProjectWrapper projectWrapper,
        ISyntaxService syntaxService,
        IProjectAssemblyContainer projectAssemblyContainer,
        IOutputLoggerService outputLogger,
        IDispatcherService dispatcherService,
        ICodeEditorRepository codeEditorRepository,
        ICodeServicesGeneratorProjectEndpoint codeServicesGeneratorProjectEndpoint)
    {
        _omnisharpService = omnisharpService;
        _fileSystem = fileSystem;
        _projectWrapper = projectWrapper;
        _syntaxService = syntaxService;
        _projectAssemblyContainer = projectAssemblyContainer;
        _outputLogger = outputLogger;
        _dispatcherService = dispatcherService;
        _codeEditorRepository = codeEditorRepository;
        Model = new CodeAnalysisModel();
        _omnisharpService.OmnisharpStarted += OmnisharpService_OmnisharpStarted;
        // Regenerated code files are pushed into both OmniSharp and the editor's project assembly
        // through the handler below.
        codeServicesGeneratorProjectEndpoint.CodeGenerationUpdated += CodeServicesGeneratorProjectEndpoint_CodeGenerationUpdated;
        IsModelInitialized = false;
    }

    /// <summary>
    /// Reads the regenerated file from disk and queues it into the language's project assembly
    /// source files. It then analyzes that file and schedules a re-analysis of every open editor 2
    /// seconds later, so documents depending on generated code pick up the changes.
    /// </summary>
    private async Task CodeServicesGeneratorProjectEndpoint_CodeGenerationUpdated(object sender, string filePath)
    {
        var language = await _syntaxService.GetLanguageAsync(UiPath.Project.ExpressionLanguage.CSharp);
        var sourceFiles = language.GetProjectAssembly().SourceFiles;
        var fileContent = _fileSystem.File.ReadAllText(filePath);

        // Only a file whose name is exactly CodedWorkflow.cs gets an explicit FileOpen in
        // OmniSharp before analysis.
        if ("CodedWorkflow.cs" == Path.GetFileName(filePath))
        {
            await _omnisharpService.FileOpen(new(){ FileName = filePath });
        }
        // The path is normalized to the primary directory separator before queueing; the model
        // update below uses the path as given.
        sourceFiles.QueueFileWithRetry(language, UiPath.Shared.Extensions.PathExtensions.EnforcePrimaryDirectorySeparator(filePath));

        await UpdateModelForDocumentAsync(filePath, fileContent);
        await UpdateOpenDocuments(2000);
    }

    public CodeAnalysisModel Model { get; private set; }
    public bool IsModelInitialized { get; private set; }

    /// <summary>
    /// Order matters: the workspace is created with the current assemblies, the model is filled
    /// from the project files, and only then are assembly change handlers attached and the baseline
    /// recorded. IsModelInitialized becomes true last.
    /// </summary>
    private async void OmnisharpService_OmnisharpStarted(object sender, OmnisharpStartedEventArgs e)
    {
        var assemblies = await GetProjectAssemblies();
        var response = await _omnisharpService.CreateWorkspace(new()
        {
            ProjectName = _projectWrapper.GetProjectName(),
            AssemblyPaths = assemblies
        });
        // A failed workspace creation is logged but initialization still continues.
        if (!response.Success)
        {
            _outputLogger.Log(new UiPath.Studio.Contracts.Logs.LogEventArgs(response.ErrorMessage, UiPath.Models.LogLevel.Error));
        }
        await UpdateModelOnInitialization(e.ProjectFiles);
        _syntaxService.AssemblyPublishedAdded += SyntaxService_AssemblyPublishedAdded;
        _syntaxService.AssemblyPublishedRemoved += SyntaxService_AssemblyPublishedDeleted;
        _omnisharpPublishedAssemblies = assemblies;
        IsModelInitialized = true;
    }

    /// <summary>
    /// Resolves to &lt;project&gt;/.local/.codedworkflows; assemblies under this folder are
    /// filtered out of everything sent to OmniSharp.
    /// </summary>
    private string GetTemporaryAssembliesPath()
    {
        var projectPath = _projectWrapper.GetProjectPath();
        var temporaryProjectFolder = Path.Combine(projectPath, ".local", ".codedworkflows");

        return temporaryProjectFolder;
    }

    private async void SyntaxService_AssemblyPublishedAdded(object sender, EventArgs e)
    {
        if (sender is ISyntaxService && _omnisharpService.OmnisharpStatus == OmnisharpStatus.Started )
        {
            // Blocks the event thread up to 30 seconds waiting for the mutex.
            _assemblyChangedMutex.Wait(30000);

            string[] newOmnisharpAssemblies = await GetProjectAssemblies();
            var temporaryAssembliesPath = GetTemporaryAssembliesPath();
            // New references are the current locations, minus temporary ones, minus those already
            // sent; e.g. current {A,B,C} with baseline {A,B} yields {C}.
            var newLoadedAssemblies = newOmnisharpAssemblies
                .Where(a => !a.StartsWith(temporaryAssembliesPath))
                .Except(_omnisharpPublishedAssemblies)
                .ToArray();

            if (newLoadedAssemblies.Any())
            {
                // The dispatcher call is not awaited, so the handler returns while the mutex is
                // still held until the callback's finally runs.
                _dispatcherService.BeginInvokeAsync(async () =>
                {
                    try
                    {
                        await _omnisharpService.AddMetadataReference(new()
                        {
                            ProjectName = _projectWrapper.GetProjectName(),
                            AssemblyPaths = newLoadedAssemblies
                        });
                        // The baseline becomes the full current list, not a merge, so it mirrors
                        // what GetProjectAssemblies returned.
                        _omnisharpPublishedAssemblies = newOmnisharpAssemblies;
                        
                        // Two delayed passes, at 3 and 7 seconds, each re-analyze all open editors
                        // after the reference change.
                        await UpdateOpenDocuments(3000);
                        // reload files that have currently compile dependencies
                        await UpdateOpenDocuments(7000);
                    }
                    finally
                    {
                        _assemblyChangedMutex.Release();
                    }
                });
            }
            else
            {
                _assemblyChangedMutex.Release();
            }
        }
    }

    private async void SyntaxService_AssemblyPublishedDeleted(object sender, EventArgs e)
    {
        if (sender is ISyntaxService && _omnisharpService.OmnisharpStatus == OmnisharpStatus.Started)
        {
            _assemblyChangedMutex.Wait(30000);

            var newOmnisharpAssemblies = await GetProjectAssemblies();
            // Removed references are those in the baseline that no longer appear in the current
            // list; e.g. baseline {A,B,C} with current {A,C} yields {B}.
            var removedAssemblies = _omnisharpPublishedAssemblies
                .Except(newOmnisharpAssemblies)
                .ToArray();

            if (removedAssemblies.Any())
            {
                _dispatcherService.BeginInvokeAsync(async () =>
                {
                    try
                    {

                        await _omnisharpService.RemoveMetadataReference(new()
                        {
                            ProjectName = _projectWrapper.GetProjectName(),
                            AssemblyPaths = removedAssemblies
                        });
                        // Only the removed paths are dropped from the baseline; assemblies that
                        // appeared meanwhile are not added here.
                        _omnisharpPublishedAssemblies = _omnisharpPublishedAssemblies.Except(removedAssemblies).ToArray();
                        
                        await UpdateOpenDocuments(3000);
                        // reload files that have currently compile dependencies
                        await UpdateOpenDocuments(7000);
                    }
                    finally
                    {
                        _assemblyChangedMutex.Release();
                    }
                });
            }
            else
            {
                _assemblyChangedMutex.Release();
            }
        }
    }

    /// <summary>
    /// Returns at once: the work runs on a background task that waits for the delay, snapshots the
    /// open editors and, on the dispatcher, re-analyzes each editor's current text and queues a
    /// parse.
    /// </summary>
    private async Task UpdateOpenDocuments(int delay)
    {
        _ = Task.Run(async () =>
        {
            await Task.Delay(delay);

            await ParallelAsync.ForEachAsync(_codeEditorRepository.GetAllEditors().ToList(), async (doc, ct) =>
            {
                await _dispatcherService.InvokeAsync(async () =>
                {
                    await UpdateModelForDocumentAsync(doc.FilePath, doc.Document.CurrentSnapshot.Text);
                    // Forces the dirty flag so a parse is queued for this editor even when the
                    // analysis found no change or was skipped by the debounce.
                    _hasModelChanged = true;
                    QueueParseIfModelIsDirty(doc.Document);
                });
            });
        });
    }

    /// <summary>
    /// Analyzes each project file read from disk. Quick fixes are requested only once OmniSharp
    /// reports full indexing, and each file raises an update with null fixes and HasModelChanged
    /// true. Any exception from the parallel loop is traced, and the dirty flag is set afterwards
    /// either way.
    /// </summary>
    private async Task UpdateModelOnInitialization(IList<string> sources)
    {
        try
        {
            await ParallelAsync.ForEachAsync(sources, async (source, ct) =>
            {
                var buffer = _fileSystem.File.ReadAllText(source);
                await UpdateHighlightModel(source, buffer);

                if (_omnisharpService.IsFullyIndexed)
                {
                    await UpdateQuickFixes(source, buffer);
                }

                await OmnisharpModelUpdated.SafeInvokeAsync(this, new OmnisharpUpdatedEventArgs()
                {
                    DocumentPath = source,
                    Fixes = null,
                    HasModelChanged = true
                });
            });
        }
        catch (Exception ex)
        {
            ex.Trace();
        }

        _hasModelChanged = true;
    }

    public async Task UpdateModelForDocumentAsync(string documentPath, string documentContent)
    {
        // Skipped when OmniSharp is not started, the path is null, or the path is a temporary code
        // file.
        if(_omnisharpService.OmnisharpStatus != OmnisharpStatus.Started || documentPath == null || documentPath.IsTemporaryCodeFile())
            return;
 
        // A call arriving during the 25 ms window starts the timer again and returns, so this
        // call's content is not analyzed.
        if (_debounceTimer.Enabled)
        {
            _debounceTimer.Start();
            return;
        }
        
        // The window opens only after the semaphore is acquired, i.e. when this call actually
        // begins work.
        await _semaphore.WaitAsync();
        _debounceTimer.Start();
        try
        {
            
            await UpdateHighlightModel(documentPath, documentContent);
            // Source-link documents get highlights only: no code check, and the event carries no
            // fixes.
            if (documentPath.IsSourceLink())
            {
                await OmnisharpModelUpdated.SafeInvokeAsync(this, new OmnisharpUpdatedEventArgs()
                {
                    DocumentPath = documentPath
                });
                return;
            }

            var fixes = await UpdateQuickFixes(documentPath, documentContent);

            // Reports the shared flag without clearing it, so a change from an earlier document
            // can also show up here.
            await OmnisharpModelUpdated.SafeInvokeAsync(this, new OmnisharpUpdatedEventArgs()
            {
                DocumentPath = documentPath,
                Fixes = fixes,
                HasModelChanged = _hasModelChanged
            });
        }
        finally
        {
            _semaphore.Release();
        }
    }

    /// <summary>
    /// Stores the fixes for the document and marks the model dirty only when the new list differs
    /// from the stored one, judged by AreEqual; an empty list replaces a non-empty one this way.
    /// </summary>
    private void UpdateModelWithFixesInDocument(string documentPath, IEnumerable<QuickFix> fixes)
    {
        if (!Model.QuickFixModel.ContainsKey(documentPath))
        {
            Model.QuickFixModel[documentPath] = new();
        }

        var quickFixes = fixes
            .ToList();

        if (!quickFixes.AreEqual(Model.QuickFixModel[documentPath]))
        {
            _hasModelChanged = true;
            Model.QuickFixModel[documentPath] = quickFixes;
        }
    }

    private async Task<List<QuickFix>> UpdateQuickFixes(string documentPath, string content)
    {
        // Sends the full buffer, so OmniSharp checks the unsaved content rather than the file on
        // disk.
        var response = await _omnisharpService.CodeCheck(new()
        {
            ApplyChangesTogether = false,
            Buffer = content,
            FileName = documentPath
        });
        UpdateModelWithFixesInDocument(documentPath, response.QuickFixes);
        return response.QuickFixes;
    }

    private async Task UpdateHighlightModel(string documentPath, string content)
    {
        // Creates an empty classification map the first time a document is seen.
        if (!Model.SemanticTokenModel.ContainsKey(documentPath))
        {
            Model.SemanticTokenModel.TryAdd(documentPath, new());
        }

        var response = await _omnisharpService.GetSemanticHighlights(new SemanticHighlightRequest
        {
            // FileName must be a path
            FileName = documentPath,
            Buffer = content,
            ApplyChangesTogether = false
        });

        // Reconciles the stored map in place instead of replacing it, so ClassifyToken keeps
        // reading the same dictionary.
        UpdateElements(response.Spans, Model.SemanticTokenModel[documentPath]);
    }

    /// <summary>
    /// Reconciles a document's map with the latest spans. A changed classification is overwritten
    /// and marks the model dirty; a new key is added without marking it; keys absent from the
    /// response are removed. E.g. stored {A:Class, B:Method} and spans [A:Class, C:Field] leave
    /// {A:Class, C:Field} and the flag untouched.
    /// </summary>
    private void UpdateElements(SemanticHighlightSpan[] array, Dictionary<long, SemanticHighlightClassification> dict)
    {
        var staleKeys = new HashSet<long>(dict.Keys);
        for (int i = 0; i < array.Length; i++)
        {
            var element = array[i];
            var key = GetKey(element.StartLine, element.StartColumn, element.EndLine, element.EndColumn);

            if (dict.TryGetValue(key, out var classification))
            {
                if (classification != (SemanticHighlightClassification)element.Type)
                {
                    dict[key] = (SemanticHighlightClassification)element.Type;
                    _hasModelChanged = true;
                }
            }
            else
            {
                dict[key] = (SemanticHighlightClassification)element.Type;
            }
            staleKeys.Remove(key);
        }
        // remove any stale keys
        foreach (var staleKey in staleKeys)
        {
            dict.Remove(staleKey);
        }
    }

    public SemanticHighlightClassification ClassifyToken(string documentPath, IToken token) => ClassifyToken(documentPath, token.StartPosition, token.EndPosition);

    /// <summary>
    /// Returns Identifier when the document has no map yet, and Unknown when the map has no span
    /// with exactly these start and end positions.
    /// </summary>
    public SemanticHighlightClassification ClassifyToken(string documentPath, TextPosition startPosition, TextPosition endPosition)
    {
        var key = GetKey(startPosition.Line, startPosition.Character, endPosition.Line, endPosition.Character);
        var model = Model.SemanticTokenModel;
        if (!model.ContainsKey(documentPath))
        {
            return SemanticHighlightClassification.Identifier;
        }

        return model[documentPath].TryGetValue(key, out var classification)
            ? classification
            : SemanticHighlightClassification.Unknown;
    }

    /// <summary>
    /// Packs a span into one long: start line in 21 bits at bit 43, end line in 21 bits at bit 22,
    /// start column in 11 bits at bit 11, end column in the low 11 bits. Values are masked, so a
    /// column of 2048 becomes 0 and can share a key with column 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static long GetKey(int startLine, int startColumn, int endLine, int endColumn)
    {
        return ((long)(startLine & 0x1FFFFF) << 43) | ((long)(endLine & 0x1FFFFF) << 22) | ((long)(startColumn & 0x7FF) << 11) | (endColumn & 0x7FFL);
    }

    /// <summary>
    /// Queues a reparse when any update set the dirty flag or this document's errors differ from
    /// its parse data, then clears the shared flag.
    /// </summary>
    public void QueueParseIfModelIsDirty(IEditorDocument editorDocument)
    {
        if (_hasModelChanged || AreDocumentErrorsDirty(editorDocument))
        {
            editorDocument.QueueParseRequest();
            _hasModelChanged = false;
        }
    }

    /// <summary>
    /// Converts the model's errors for the file to ParseError and compares them in order with the
    /// errors held by the parse data; other parse data types count as clean.
    /// </summary>
    private bool AreDocumentErrorsDirty(IEditorDocument editorDocument)
    {
        if (editorDocument.ParseData is CustomDotNetParseData dotnetParseData)
        {
            var quickFixes = Model.QueryErrors(editorDocument.FileName)
                .Select(x => new ParseError(ParseErrorLevel.Error, x.Text, new TextPositionRange(x.Line, x.Column, x.EndLine, x.EndColumn)))
                .ToList();

            if (!quickFixes.SequenceEqual(dotnetParseData.OmnisharpErrors))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Loads each extra runtime assembly from the entry assembly's folder into the syntax service.
    /// A load failure is traced, and the full list of paths is returned regardless.
    /// </summary>
    private IEnumerable<string> LoadAndReturnRobotApiDependencies()
    {
        var currentAssembly = _fileSystem.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        try
        {
            _syntaxService.AddAssemblyReferences(CodedWorkflowProjectConstants.ExecutorRuntimeAdditionalAssemblies
                        .Select(x => Assembly.LoadFile(_fileSystem.Path.Combine(currentAssembly, x))).ToList());
        }
        catch (Exception ex)
        {
            ex.Trace();
        }

        return CodedWorkflowProjectConstants.ExecutorRuntimeAdditionalAssemblies.Select(x => _fileSystem.Path.Combine(currentAssembly, x));
    }

    /// <summary>
    /// Combines the syntax service's project assemblies, the container's workflow and framework
    /// assemblies, and the runtime dependencies. Null locations and paths under the temporary
    /// folder are dropped, and duplicates are collapsed.
    /// </summary>
    private async Task<string[]> GetProjectAssemblies()
    {
        var temporaryAssembliesPath = GetTemporaryAssembliesPath();
        var robotApiAssemblies = LoadAndReturnRobotApiDependencies();
        var workflowAssemblies = await _projectAssemblyContainer.GetAssembliesAsync();
        var assemblies = _syntaxService.ProjectAssemblies
            .Select(a => a.Location)
            .ToList()
            .Union(workflowAssemblies.Select(x => x.Assembly.Location))
            .Union(_projectAssemblyContainer.FrameworkAssemblies)
            .Union(robotApiAssemblies)
            .Where(location => location != null && !location.StartsWith(temporaryAssembliesPath))
            .Distinct()
            .ToArray();

        return assemblies;
    }
}
