/*
 * Handles an open-project request by building a Roslyn C# project in the OmniSharp workspace. The
 * project holds the non-temporary .cs files under the environment's target directory. Its
 * references are a cached set of runtime assemblies plus the assemblies named in the request. The
 * handler gathers the references first, then creates the project, starts the file watcher for it,
 * and gives the miscellaneous-files project the source-symbols documents and the same references.
 * A request path that fails to load does not stop the project from being created; the failures are
 * collected and returned with Success false.
 */
using Microsoft.CodeAnalysis;
using Microsoft.Extensions.Logging;
using OmniSharp;
using OmniSharp.Mef;
using OmniSharp.Roslyn.Utilities;
using OmniSharp.Services;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Composition;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UiPath.Studio.CodedWorkflows.Analyzer.Requests;
using UiPath.Studio.CodedWorkflows.Analyzer.Responses;
using UiPath.Studio.CodedWorkflows.Analyzer.Utils;

namespace UiPath.Studio.CodedWorkflows.Analyzer.RequestHandlers
{
    /// <summary>
    /// Creates a new roslyn workspace and project in order to execute code analysis
    /// </summary>
    [OmniSharpHandler("/openuipathproject", "UiPath")]
    [Shared]
    public class OpenUiPathProjectRequestHandler : IRequestHandler<OpenUiPathProjectRequest, OpenUiPathProjectResponse>
    {
        /// <summary>
        /// Static, so it is shared by every handler instance and overwritten by each
        /// CreateWorkspace call; only the most recently created project's id is kept.
        /// </summary>
        private static ProjectId _projectId;
        /// <summary>
        /// Matched against workspace project names to find OmniSharp's miscellaneous-files project,
        /// which then receives the same references as the new project.
        /// </summary>
        private static readonly string OmniSharpMiscProjectName = "OmniSharpMiscellaneousFiles.csproj";
        private readonly IFileSystem _fileSystem;
        private readonly OmniSharpWorkspace _workspace;
        private readonly ProjectFileSystemWatcher _projectFileSystemWatcher;
        private readonly MetadataFileReferenceCache _metadataFileReferenceCache;
        private readonly IOmniSharpEnvironment _environment;
        private readonly ILogger<OpenUiPathProjectRequestHandler> _logger;

        /// <summary>
        /// MEF uses this constructor, and it passes the real file system; the other overload
        /// accepts any IFileSystem implementation.
        /// </summary>
        [ImportingConstructor]
        public OpenUiPathProjectRequestHandler(OmniSharpWorkspace workspace,
                                               MetadataFileReferenceCache metadataFileReferenceCache,
                                               ProjectFileSystemWatcher projectFileSystemWatcher,
                                               ILoggerFactory loggerFactory,
                                               IOmniSharpEnvironment environment)
            : this(workspace, metadataFileReferenceCache, projectFileSystemWatcher, new FileSystem(), loggerFactory, environment)
        {
        }

        public OpenUiPathProjectRequestHandler(OmniSharpWorkspace workspace, MetadataFileReferenceCache metadataFileReferenceCache, ProjectFileSystemWatcher projectFileSystemWatcher, IFileSystem fileSystem, ILoggerFactory loggerFactory, IOmniSharpEnvironment environment)
        {
            _workspace = workspace;
            _projectFileSystemWatcher = projectFileSystemWatcher;
            _fileSystem = fileSystem;
            _metadataFileReferenceCache = metadataFileReferenceCache;
            _environment = environment;
            _logger = loggerFactory.CreateLogger<OpenUiPathProjectRequestHandler>();
        }

        public async Task<OpenUiPathProjectResponse> Handle(OpenUiPathProjectRequest request)
        {
            // A null path list or missing name fails with no message, while an empty list (next
            // check) fails with a localized message.
            if (request.AssemblyPaths is null || string.IsNullOrEmpty(request.ProjectName))
                return new OpenUiPathProjectResponse() { Success = false };

            if (request.AssemblyPaths.Length < 1)
                return new OpenUiPathProjectResponse() { Success = false, ErrorMessage = LocalizationResources.ExceptionMessages.OpenProject_NoAssemblyPaths };

            // Built with MetadataReferenceEqualityComparer, so a requested assembly that compares
            // equal to a built-in reference is stored only once.
            var referenceHashSet = new HashSet<MetadataReference>(MetadataReferenceEqualityComparer.Instance);

            foreach (var portableExecutableReference in GetReferences())
                referenceHashSet.Add(portableExecutableReference);

            var errorMessageBuilder = new StringBuilder();
            // Null or empty paths are skipped silently; a path that throws adds its exception text
            // to the error message, and the loop goes on with the remaining paths.
            foreach (var assemblyPath in request.AssemblyPaths.Where(a => !string.IsNullOrEmpty(a)))
            {
                try
                {
                    referenceHashSet.Add(_metadataFileReferenceCache.GetMetadataReference(assemblyPath));
                }
                catch (Exception ex)
                {
                    errorMessageBuilder.AppendLine($"Failed to load path {assemblyPath} in code analysis." + Environment.NewLine + ex.ToString());
                }
            }

            // Runs even when some paths failed, so the project gets the references that did load;
            // the response then carries Success false and the collected messages.
            await CreateWorkspace(_environment.TargetDirectory, request.ProjectName, referenceHashSet);

            var errorMessage = errorMessageBuilder.ToString();
            if (string.IsNullOrEmpty(errorMessage))
                return new OpenUiPathProjectResponse() { Success = true };
            else
                return new OpenUiPathProjectResponse() { Success = false, ErrorMessage = errorMessage };
        }

        /// <summary>
        /// Creates the project with a new id: project name "Main" gives a project named
        /// "Main.csproj" with assembly name "Main.Core", rooted at directoryPath. This method
        /// removes no earlier project.
        /// </summary>
        private async Task CreateWorkspace(string directoryPath, string projectName, IEnumerable<MetadataReference> metadataReferences)
        {
            // Lazy query that searches subdirectories too; it is only executed when the loop below
            // iterates it.
            var codeFiles = _fileSystem.Directory.GetFiles(directoryPath, "*.cs", SearchOption.AllDirectories)
                                                 .Where(x => !CodeFilePathFilterUtil.IsTemporaryCodeFile(x));
            var version = VersionStamp.Create();
            _projectId = ProjectId.CreateNewId();
            var projectInfo = ProjectInfo.Create(_projectId,
                                                 version,
                                                 $"{projectName}.csproj",
                                                 $"{projectName}.Core",
                                                 LanguageNames.CSharp,
                                                 directoryPath,
                                                 null,
                                                 null,
                                                 null,
                                                 null,
                                                 null,
                                                 metadataReferences);

            _workspace.AddProject(projectInfo);
            // Documents whose path contains "$metadata$" are kept out of this project.
            _workspace.AddDocumentInclusionRuleForProject(_projectId, path => !path.Contains("$metadata$"));

            foreach (var codeFile in codeFiles)
                if (!CodeFilePathFilterUtil.IsTemporaryCodeFile(codeFile))
                    _workspace.AddDocument(_projectId, codeFile, SourceCodeKind.Regular);

            // Started only after the documents are added; it ties file changes under the target
            // directory to the new project id.
            await _projectFileSystemWatcher.ConfigureWatcher(_environment.TargetDirectory, _projectId);

            // Ensures the source-symbols folder exists, so the GetFiles call below does not fail
            // on a missing directory.
            if (!Directory.Exists(Constants.OmnisharpSourceSymbols))
                Directory.CreateDirectory(Constants.OmnisharpSourceSymbols);

            var files = _fileSystem.Directory.GetFiles(Constants.OmnisharpSourceSymbols, "*.cs", SearchOption.TopDirectoryOnly);

            // If the folder holds no .cs files, a tmp.cs path inside it is registered as a
            // miscellaneous document instead; this code does not create that file.
            if (files.Length == 0)
                _workspace.TryAddMiscellaneousDocument(Path.Combine(Constants.OmnisharpSourceSymbols, "tmp.cs"), LanguageNames.CSharp);

            foreach (var file in files)
                _workspace.TryAddMiscellaneousDocument(file, LanguageNames.CSharp);

            // Looked up after the miscellaneous documents are added; if no project has this name,
            // no references are copied.
            var miscProject = _workspace?.CurrentSolution?.Projects?.FirstOrDefault(x => x.Name == OmniSharpMiscProjectName);

            if (miscProject != null)
            {
                // Includes the request's assemblies as well as the built-in runtime references.
                foreach (var reference in metadataReferences) {
                    _workspace?.AddMetadataReference(miscProject.Id, reference);
                }
            }
        }

        /// <summary>
        /// Adds additional metadata references 
        /// </summary>
        /// <returns>A collection of assemblies</returns>
        private static IEnumerable<PortableExecutableReference> GetReferences()
        {
            // The static cache is shared by all instances: the default array makes the first call
            // build it, and later calls return the same array.
            if (!_references.IsDefaultOrEmpty)
                return _references;

            // Assemblies that fail to load come back null and are dropped. Distinct on Location
            // keeps one reference per file when several listed types live in the same assembly.
            _references = new[] {
                                typeof(object).GetTypeInfo().Assembly,
                                typeof(Enumerable).GetTypeInfo().Assembly,
                                typeof(Stack<>).GetTypeInfo().Assembly,
                                typeof(Lazy<>).GetTypeInfo().Assembly,
                                typeof(System.Diagnostics.TraceEventType).Assembly,
                                typeof(System.Drawing.KnownColor).Assembly,
                                typeof(System.Diagnostics.FileVersionInfo).Assembly,
                                FromName("System.Runtime"),
                                FromName("netstandard"),
                                FromName(typeof(Console).FullName)
                            }.Where(a => a != null)
                            .Select(a => a.Location)
                            .Distinct()
                            .Select(l => MetadataReference.CreateFromFile(l))
                            .ToImmutableArray();

            return _references;
        }

        private static Assembly FromName(string assemblyName)
        {
            return FromName(new AssemblyName(assemblyName));
        }

        /// <summary>
        /// Any exception from Assembly.Load is swallowed and null is returned, which GetReferences
        /// filters out.
        /// </summary>
        private static Assembly FromName(AssemblyName assemblyName)
        {
            try
            {
                return Assembly.Load(assemblyName);
            }
            catch
            {
                return null;
            }
        }

        private static ImmutableArray<PortableExecutableReference> _references;
    }
}
