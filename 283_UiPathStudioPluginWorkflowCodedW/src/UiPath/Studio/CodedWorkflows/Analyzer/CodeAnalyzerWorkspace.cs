// Plain stand-in for the hosted language server (the code analyzer's host, which no registry serves for .NET
// Framework): it keeps a Roslyn workspace of the project folder, answers no language-server request and raises
// no event packet.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using OmniSharp;
using UiPath.Studio.CodedWorkflows.Analyzer.NetCoreWindows.Interfaces;
using UiPath.Studio.CodedWorkflows.Analyzer.NetCoreWindows.Models;
using UiPath.Studio.CodedWorkflows.Shared.Models.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using EventPacket = UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Protocol.OmnisharpWireProtocol.EventPacket;

namespace UiPath.Studio.CodedWorkflows.Analyzer
{
    /// <summary>
    /// The code analyzer's workspace of a project folder, hosted in the project process: a Roslyn workspace that
    /// holds the project with its references and code files. The language server's request handlers and its
    /// background diagnostics don't run in this build (no registry serves that host for .NET Framework), so
    /// GetResponse refuses every endpoint and no event packet is raised.
    /// </summary>
    internal sealed class CodeAnalyzerWorkspace : ICodeAnalyzerWorkspace
    {
        private readonly CodeAnalyzerOptions _options;
        private readonly TaskCompletionSource<bool> _projectInitialized = new TaskCompletionSource<bool>();

        private CodeAnalyzerWorkspace(CodeAnalyzerOptions options)
        {
            _options = options;
            InternalWorkspace = new OmniSharpWorkspace();
            InternalWorkspace.WorkspaceChanged += (sender, e) => WorkspaceChanged?.Invoke(this, e);
        }

        public static ICodeAnalyzerWorkspace CreateWorkspace(CodeAnalyzerOptions options, ICodeGeneratorServiceRepository codeGeneratorServiceRepository, IProjectWrapper projectWrapper)
        {
            return new CodeAnalyzerWorkspace(options);
        }

        public OmniSharpWorkspace InternalWorkspace { get; }

        public event EventHandler<EventPacket> EventReceived;

        public event EventHandler<WorkspaceChangeEventArgs> WorkspaceChanged;

        public Task AddProjectToWorkspace(string projectName, string[] assemblies, AddProjectOptions options)
        {
            var projectId = ProjectId.CreateNewId(projectName);
            InternalWorkspace.AddProject(ProjectInfo.Create(projectId, VersionStamp.Create(), projectName, projectName, options.LanguageName,
                metadataReferences: assemblies.Select(path => MetadataReference.CreateFromFile(path))));

            if (options.DiscoverDocuments && Directory.Exists(_options.TargetDirectory))
            {
                foreach (var file in Directory.EnumerateFiles(_options.TargetDirectory, "*.cs", SearchOption.AllDirectories))
                {
                    InternalWorkspace.AddDocument(projectId, file);
                }
            }

            _projectInitialized.TrySetResult(true);
            return Task.CompletedTask;
        }

        public Task WaitForProjectInitialization() => _projectInitialized.Task;

        public Microsoft.CodeAnalysis.Project GetProject(string projectName) =>
            InternalWorkspace.CurrentSolution.Projects.FirstOrDefault(p => p.Name == projectName);

        public Task<TResponse> GetResponse<TRequest, TResponse>(string endpoint, TRequest request)
        {
            throw new NotSupportedException($"No language server handler answers '{endpoint}' here.");
        }

        public void Dispose()
        {
            InternalWorkspace.Dispose();
        }
    }
}
