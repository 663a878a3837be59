/*
 * Defines response payloads, plus several request types, as property bags whose only behaviour is
 * DiagnosticResult.ToString. The requests here extend Request or FileBasedRequest in the same way
 * as the other request types. The responses stand alone or share small base types such as
 * FileOperationResponse and SourceGeneratedFileInfo. Nested types build larger answers:
 * WorkspaceInformationResponse holds per-workspace sections, which in turn hold project,
 * configuration and framework lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal class ResourceLocation
    {
        public string FileName { get; set; }
        public int Line { get; set; }
        public int Column { get; set; }
    }

    internal class ErrorResponse
    {
        public List<Error> Errors { get; set; }
    }

    public class DiagnosticMessage
    {
        public IEnumerable<DiagnosticResult> Results { get; set; }
    }

    public class DiagnosticResult
    {
        public string FileName { get; set; }
        public IEnumerable<QuickFix> QuickFixes { get; set; }

        /// <summary>
        /// Builds a one-line summary by joining each quick fix's own ToString with a comma and a
        /// space. For example, a.cs with two fixes whose ToString gives X and Y yields "a.cs -&gt;
        /// X, Y", and an empty sequence yields "a.cs -&gt; ". QuickFixes must be non-null, because
        /// string.Join throws ArgumentNullException on a null sequence.
        /// </summary>
        public override string ToString()
        {
            return $"{FileName} -> {string.Join(", ", QuickFixes)}";
        }
    }

    internal class QuickFixResponse
    {
        public List<QuickFix> QuickFixes { get; set; }
    }

    internal class FindSymbolsResponse
    {
        /// <summary>
        /// Reuses the QuickFixes property name but holds SymbolLocation items, not QuickFix items.
        /// </summary>
        public List<SymbolLocation> QuickFixes { get; set; }
    }

    internal class DocumentationItem
    {
        public string Name { get; set; }
        public string Documentation { get; set; }
    }

    /// <summary>
    /// A request type, not a response: it inherits the file, position and buffer fields of Request
    /// and adds a documentation flag.
    /// </summary>
    internal class TypeLookupRequest : Request
    {
        public bool IncludeDocumentation { get; set; }
    }

    internal class RunCodeActionResponse
    {
        public string Text { get; set; }
        public List<TextChange> Changes { get; set; }
    }

    internal class GetCodeActionsResponse
    {
        public List<string> CodeActions { get; set; }
    }

    internal class RunFixAllActionResponse
    {
        public string Text { get; set; }
        /// <summary>
        /// Typed as the base FileOperationResponse, so the list can hold any of its subclasses,
        /// such as modified, renamed or opened file entries.
        /// </summary>
        public List<FileOperationResponse> Changes { get; set; }
    }

    internal class FixAllItem
    {
        public string Id { get; set; }
        public string Message { get; set; }
    }

    internal class GetFixAllResponse
    {
        public List<FixAllItem> Items { get; set; }
    }

    internal class SyntaxFeature
    {
        public string Name { get; set; }
        public string Data { get; set; }
    }

    internal class ProjectInformationResponse
    {
        public MSBuildProject MsBuildProject { get; set; }
    }

    internal class WorkspaceInformationResponse
    {
        /// <summary>
        /// Each of the four sections is a separate reference, so a response can carry any mix of
        /// them, and any section left unset stays null.
        /// </summary>
        public MsBuildWorkspaceInformation MsBuild { get; set; }
        public DotNetWorkspaceInformation DotNet { get; set; }
        public ScriptCsContext ScriptCs { get; set; }
        public CakeContext Cake { get; set; }
    }

    internal class MsBuildWorkspaceInformation
    {
        public string SolutionPath { get; set; }
        public List<MSBuildProject> Projects { get; set; }
    }

    internal class ScriptCsContext
    {
        public Dictionary<string, string> CsxFiles { get; set; }
        public Dictionary<string, string> References { get; set; }
        public Dictionary<string, string> Usings { get; set; }
        public Dictionary<string, string> ScriptPacks { get; set; }
        public string Path { get; set; }
    }

    internal class CakeContext
    {
        public string Path { get; set; }
    }

    /// <summary>
    /// TargetFramework and DotNetFramework have the same three fields but are separate types, so
    /// one cannot be assigned to the other.
    /// </summary>
    internal class TargetFramework
    {
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public string ShortName { get; set; }
    }

    internal class DotNetWorkspaceInformation
    {
        public List<DotNetProject> Projects { get; set; }
        public string RuntimePath { get; set; }
    }

    internal class DotNetProject
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public List<string> ProjectSearchPaths { get; set; }
        public List<DotNetConfiguration> Configurations { get; set; }
        public List<DotNetFramework> Frameworks { get; set; }
        public List<string> SourceFiles { get; set; }
    }

    internal class DotNetConfiguration
    {
        public string Name { get; set; }
        public string CompilationOutputPath { get; set; }
        public string CompilationOutputAssemblyFile { get; set; }
        public string CompilationOutputPdbFile { get; set; }
        /// <summary>
        /// Nullable, so a configuration can leave entry-point emission unspecified instead of
        /// reporting false.
        /// </summary>
        public bool? EmitEntryPoint { get; set; }
    }

    internal class DotNetFramework
    {
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public string ShortName { get; set; }
    }

    internal class RenameRequest : Request
    {
        public string RenameTo { get; set; }
        public bool? WantsTextChanges { get; set; }
        /// <summary>
        /// ApplyTextChanges is a plain bool and reads false when unset, while WantsTextChanges is
        /// nullable and can stay unspecified.
        /// </summary>
        public bool ApplyTextChanges { get; set; }
    }

    /// <summary>
    /// Base for per-file results, where ModificationType records the kind of change. The subclasses
    /// below add the data for their kind: new text and edits, a new name, or nothing more for an
    /// opened file.
    /// </summary>
    internal class FileOperationResponse
    {
        public string FileName { get; set; }
        public FileModificationType ModificationType { get; set; }
    }

    internal class ModifiedFileResponse : FileOperationResponse
    {
        public string Buffer { get; set; }
        public List<TextChange> Changes { get; set; }
    }

    internal class RenamedFileResponse : FileOperationResponse
    {
        public string NewFileName { get; set; }
    }

    internal class OpenFileResponse : FileOperationResponse
    {
    }

    internal class RenameResponse
    {
        public List<ModifiedFileResponse> Changes { get; set; }
    }

    internal class SignatureHelp
    {
        public List<SignatureHelpItem> Signatures { get; set; }
        /// <summary>
        /// Both are non-nullable ints, so they read 0 when never set.
        /// </summary>
        public int ActiveSignature { get; set; }
        public int ActiveParameter { get; set; }
    }

    internal class MSBuildProjectDiagnostics
    {
        public string FileName { get; set; }
        public List<MSBuildDiagnosticsMessage> Warnings { get; set; }
        /// <summary>
        /// Warnings and errors arrive in separate lists of the same message type for one FileName.
        /// </summary>
        public List<MSBuildDiagnosticsMessage> Errors { get; set; }
    }

    internal class PackageRestoreMessage
    {
        public string FileName { get; set; }
        public bool Succeeded { get; set; }
    }

    internal class UnresolvedDependenciesMessage
    {
        public string FileName { get; set; }
        public List<PackageDependency> UnresolvedDependencies { get; set; }
    }

    internal class PackageDependency
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    internal class FilesChangedRequest : Request
    {
        public FileChangeType ChangeType { get; set; }
    }

    internal class GetFixAllRequest : FileBasedRequest
    {
        public FixAllScope Scope { get; set; }
        public List<FixAllItem> FixAllFilter { get; set; }
    }

    /// <summary>
    /// Shares Scope and FixAllFilter with GetFixAllRequest and adds three flags, all plain bools
    /// that default to false.
    /// </summary>
    internal class RunFixAllRequest : FileBasedRequest
    {
        public FixAllScope Scope { get; set; }
        public List<FixAllItem> FixAllFilter { get; set; }
        public bool WantsTextChanges { get; set; }
        public bool WantsAllCodeActionOperations { get; set; }
        public bool ApplyChanges { get; set; }
    }

    internal class ReAnalyzeRequest : FileBasedRequest
    {
    }

    /// <summary>
    /// Has no members, so an instance carries no data.
    /// </summary>
    internal class ReAnalyzeReponse
    {
    }

    /// <summary>
    /// Adds nothing to Request, so the inherited file, position and buffer fields are all it
    /// carries.
    /// </summary>
    internal class QuickInfoRequest:Request
    {
    }

    internal class QuickInfoResponse
    {
        public string Markdown { get; set; }
    }

    internal class CompletionRequest:Request
    {
        public CompletionTriggerKind CompletionTrigger { get; set; }
        public string TriggerCharacter { get; set; }
    }

    internal class CompletionResponse
    {
        public bool IsIncomplete { get; set; }
        public List<OmnisharpCompletionItem> Items { get; set; }
    }

    internal class CompletionResolveRequest
    {
        public OmnisharpCompletionItem Item { get; set; }
    }

    internal class CompletionResolveResponse
    {
        public OmnisharpCompletionItem Item { get; set; }
    }

    internal class CompletionAfterInsertionRequest
    {
        public OmnisharpCompletionItem Item { get; set; }
    }

    /// <summary>
    /// Returns edits together with an optional Line and Column, each left null when not set.
    /// </summary>
    internal class CompletionAfterInsertResponse
    {
        public List<LinePositionSpanTextChange> Changes { get; set; }
        public int? Line { get; set; }
        public int? Column { get; set; }
    }

    /// <summary>
    /// Public base that holds ProjectGuid and DocumentGuid as strings and is shared by the
    /// source-generated file request types below.
    /// </summary>
    public class SourceGeneratedFileInfo
    {
        public string ProjectGuid { get; set; }
        public string DocumentGuid { get; set; }
    }

    internal class SourceGeneratedFileRequest : SourceGeneratedFileInfo
    {
    }

    internal class SourceGeneratedFileResponse
    {
        public string Source { get; set; }
        public string SourceName { get; set; }
    }

    internal class UpdateSourceGeneratedFileRequest : SourceGeneratedFileInfo
    {
    }

    /// <summary>
    /// UpdateType stays at the enum's zero default until it is set, unlike the modified variant
    /// below, which starts at UpdateType.Modified.
    /// </summary>
    internal class UpdateSourceGeneratedFileNotModifiedResponse
    {
        public UpdateType UpdateType { get; set; }
    }

    internal class UpdateSourceGeneratedFileModifiedResponse
    {
        public UpdateType UpdateType { get; set; } = UpdateType.Modified;
        public string Source { get; set; }
    }

    /// <summary>
    /// Combines the two shapes above in one type: an UpdateType together with an optional Source.
    /// </summary>
    internal class UpdateSourceGeneratedFileResponse
    {
        public UpdateType UpdateType { get; set; }
        public string Source { get; set; }
    }

    internal class SourceGeneratedFileClosedRequest : SourceGeneratedFileInfo
    {
    }

    internal class InlayHintRequest
    {
        public V2.Location Location { get; set; }
    }
}
