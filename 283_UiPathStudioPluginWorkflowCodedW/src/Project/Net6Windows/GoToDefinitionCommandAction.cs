using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.CodedWorkflow;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows
{
    internal class GoToDefinitionCommandAction : EditActionBase, IOmnisharpCommand
    {
        private const string CodedWorkflowBaseClassFileName = "CodedWorkflow.cs";
        private readonly IDispatcherService _dispatcherService;
        private readonly IOmnisharpService _omnisharpService;
        private readonly ISimpleDocumentService _simpleDocumentService;
        private readonly ICodeEditorRepository _codeEditorRepository;
        private readonly ICodeAnalysisService _codeAnalysisService;
        /// <summary>
        /// Full paths that must open read-only; the constructor adds its only entry.
        /// </summary>
        private readonly HashSet<string> ReadOnlyDocuments = new HashSet<string>();
        public EventHandler Executing { get; set; }

        public EventHandler<AnalyticsErrorEventArgs> Faulted { get; set; }
        private readonly ICodeSettingsProjectEndpoint _codeSettingsProjectEndpoint;
        private bool _enableSourceDecompilation;

        public GoToDefinitionCommandAction(IDispatcherService dispatcherService, IOmnisharpService omnisharpService, ISimpleDocumentService simpleDocumentService, ICodeEditorRepository codeEditorRepository, IProjectWrapper projectWrapper, System.IO.Abstractions.IFileSystem fileSystem, ICodeAnalysisService codeAnalysisService, ICodeSettingsProjectEndpoint codeSettingsProjectEndpoint)
            : base("GoToDefinitionCommandAction")
        {
            _dispatcherService = dispatcherService;
            _omnisharpService = omnisharpService;
            _simpleDocumentService = simpleDocumentService;
            _codeEditorRepository = codeEditorRepository;
            _codeAnalysisService = codeAnalysisService;
            _codeSettingsProjectEndpoint = codeSettingsProjectEndpoint;
            _enableSourceDecompilation = _codeSettingsProjectEndpoint.CodeEditorSettings?.EnableSourceDecompilation ?? false;
            
            // The CodedWorkflow.cs base class in the execution install directory is opened
            // read-only when a definition resolves to it.
            ReadOnlyDocuments.Add(fileSystem.Path.Combine(projectWrapper.GetExecutionInstallDirectory(), CodedWorkflowBaseClassFileName));
            codeSettingsProjectEndpoint.CodeEditorSettingsChanged += CodeSettingsProjectEndpoint_CodeEditorSettingsChanged;
        }

        private Task CodeSettingsProjectEndpoint_CodeEditorSettingsChanged(object sender, EventArgs e)
        {
            // Keeps the cached flag in line with the latest settings so a toggle affects the next
            // navigation without rebuilding the action.
            _enableSourceDecompilation = _codeSettingsProjectEndpoint.CodeEditorSettings.EnableSourceDecompilation;
            return Task.CompletedTask;
        }

        public override bool CanExecute(IEditorView view)
        {
            // The command is disabled until the code analysis model is ready, so no request is
            // sent to an unprepared analyzer.
            return base.CanExecute(view) && _codeAnalysisService.IsModelInitialized;
        }

        /// <summary>
        /// Executes the GoToDefinition
        /// Common keyboard shortcut is F12.
        /// </summary>
        /// <param name="view">The view.</param>
        public override void Execute(IEditorView view)
        {
            // We should not block Omnisharp helper methods with calls
            // to WPF dispatcher because it might result in deadlock.
          _dispatcherService.InvokeAsync(async () =>
            {
                // Any exception in the async body is caught here and reported through Faulted with
                // message, stack trace and details, instead of escaping the dispatcher callback.
                try
                {
                    Executing.SafeInvoke(this);

                    // The request position is the start of the current word, turned from a flat
                    // offset into a line and character pair.
                    var wordTextRange = view.GetCurrentWordTextRange();
                    var point = view.CurrentSnapshot.OffsetToPosition(wordTextRange.FirstOffset);
                    var document = view.SyntaxEditor.Document;

                    // WantMetadata asks for locations inside referenced assemblies too; such
                    // locations come back with a "$metadata$" file name prefix.
                    var goToDefinitionResponse = await _omnisharpService.GoToDefinitionV2(new GoToDefinitionRequest
                    {
                        FileName = document.FileName,
                        Line = point.Line,
                        Column = point.Character,
                        WantMetadata = true,
                        ApplyChangesTogether = true
                    });
                    
                    // A null or empty definitions array ends the command silently.
                    if (goToDefinitionResponse.Definitions?.Any() == true)
                    {
                        // Only the first definition is used, even when several are returned.
                        var firstDefinition = goToDefinitionResponse.Definitions.First();
                        // Jumping within the open document just moves the selection to the
                        // definition's start; nothing is opened.
                        if (firstDefinition.Location.FileName == document.FileName)
                        {
                            view.SyntaxEditor.SelectLocation(new TextPosition(firstDefinition.Location.Range.Start.Line, firstDefinition.Location.Range.Start.Column, false));
                            return;
                        }

                        var readOnly = false;
                        if (ReadOnlyDocuments.Contains(firstDefinition.Location.FileName))
                        {
                            readOnly = true;
                        }

                        // Normal file paths open directly; "$metadata$" paths take the source-link
                        // route, which may open nothing.
                        if (!IsSourceLink(firstDefinition))
                        {
                          await OpenDocument(firstDefinition.Location.FileName, readOnly, firstDefinition.Location);
                        }
                        else
                        {
                            await OpenSourceLink(firstDefinition);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Faulted?.SafeInvoke(this, new AnalyticsErrorEventArgs(ex.Message, ex.StackTrace, ex.GetErrorDetails()));
                }
            });
        }

        /// <summary>
        /// Returns a local file holding source for a metadata definition, or null. It first looks
        /// for a previously cached file built from the definition's file name and version, and only
        /// if that is absent asks OmniSharp for the source.
        /// </summary>
        private async Task<string> TryGetNewPathIfSourceLink(CodedWorkflows.Analysis.Models.V2.Definition firstDefinition)
        {
            if (firstDefinition.Location.FileName.StartsWith("$metadata$"))
            {
                if (firstDefinition.MetadataSource != null)
                {
                    // Reusing the cached file avoids a metadata request on repeated navigations to
                    // the same type and version.
                    var uriForSourceLink = BuildUri(firstDefinition);

                    if (File.Exists(uriForSourceLink))
                    {
                        return uriForSourceLink;
                    }
                }

                var sourceLinkDocument = await TryGetSourceLinkDocument(firstDefinition);
                if (!sourceLinkDocument.IsNullOrEmpty())
                {
                    return sourceLinkDocument;
                }
            }

            return null;
        }

        /// <summary>
        /// Requests the type's source from the metadata endpoint using the definition's assembly,
        /// version, project, language and type name. It saves the source to the source-symbols
        /// folder and returns that path.
        /// </summary>
        private async Task<string> TryGetSourceLinkDocument(CodedWorkflows.Analysis.Models.V2.Definition firstDefinition)
        {
            var sourceFile = await _omnisharpService.GetMetadata(
                new CodedWorkflows.Analysis.Models.MetadataRequest
                {
                    Timeout = 5000,
                    AssemblyName = firstDefinition.MetadataSource.AssemblyName,
                    VersionNumber = firstDefinition.MetadataSource.VersionNumber,
                    ProjectName = firstDefinition.MetadataSource.ProjectName,
                    Language = firstDefinition.MetadataSource.Language,
                    TypeName = firstDefinition.MetadataSource.TypeName
                });

            // A missing response, source text or source name yields null, so nothing is opened.
            if (sourceFile != null && sourceFile.Source != null && sourceFile.SourceName != null)
            {
                if (!Directory.Exists(Constants.OmnisharpSourceSymbols))
                {
                    Directory.CreateDirectory(Constants.OmnisharpSourceSymbols);
                }

                var filePath = BuildUri(sourceFile, firstDefinition.MetadataSource.VersionNumber);
                // WriteAllText overwrites an earlier file at the same path, so the cache always
                // holds the last fetched source.
                File.WriteAllText(filePath, sourceFile.Source);
                return filePath;
            }

            return null;
        }

        /// <summary>
        /// Opens the file, read-only when asked, and moves the caret to the location's start line
        /// and column. If the document service reports failure, no editor lookup or selection
        /// happens.
        /// </summary>
        private async Task OpenDocument(string filePath, bool inReadOnly, Location location)
        {
            if (await _simpleDocumentService.TryOpenAsync(filePath, inReadOnly))
            {
                var editor = _codeEditorRepository.GetEditorByFilePath(filePath);
                editor.SyntaxEditor.SelectLocation(new TextPosition(location.Range.Start.Line, location.Range.Start.Column, false));
            }
        }

        /// <summary>
        /// Backslashes become '+' so the whole source name stays in the file name instead of being
        /// split into directories. Example: source name "A\B.cs" with version "1.0" becomes
        /// "A+B.cs", then "A+B", and the path is OmnisharpSourceSymbols\A+B_1.0.cs.
        /// </summary>
        private static string BuildUri(CodedWorkflows.Analysis.Models.MetadataResponse metadataResponse, string version)
        {
            var sourceName = metadataResponse.SourceName.Replace(@"\", "+");
            return Path.Combine(Constants.OmnisharpSourceSymbols, $"{Path.GetFileNameWithoutExtension(sourceName)}_{version}.cs");
        }

        /// <summary>
        /// Same naming scheme as the overload above, but keyed on the definition's own file name
        /// and version. TryGetNewPathIfSourceLink uses it to find a cached file, which is found
        /// only when this name matches the one the other overload wrote.
        /// </summary>
        private static string BuildUri(CodedWorkflows.Analysis.Models.V2.Definition definition)
        {
            var sourceName = definition.Location.FileName.Replace(@"\", "+");
            return Path.Combine(Constants.OmnisharpSourceSymbols, $"{Path.GetFileNameWithoutExtension(sourceName)}_{definition.MetadataSource.VersionNumber}.cs");
        }

        /// <summary>
        /// Only the "$metadata$" prefix marks a definition as coming from assembly metadata rather
        /// than a file on disk.
        /// </summary>
        private static bool IsSourceLink(CodedWorkflows.Analysis.Models.V2.Definition firstDefinition)
        {
            return firstDefinition.Location.FileName.StartsWith("$metadata$");
        }

        private async Task OpenSourceLink(CodedWorkflows.Analysis.Models.V2.Definition firstDefinition)
        {
            if (_enableSourceDecompilation)
            {
                var sourceLink = await TryGetNewPathIfSourceLink(firstDefinition);
                if (!sourceLink.IsNullOrEmpty())
                {
                  await OpenDocument(sourceLink, true, firstDefinition.Location);
                }
            }
        }
    }
}
