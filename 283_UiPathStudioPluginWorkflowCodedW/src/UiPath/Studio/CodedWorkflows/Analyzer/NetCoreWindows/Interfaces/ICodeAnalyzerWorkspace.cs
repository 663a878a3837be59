using System;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using OmniSharp;
using UiPath.Studio.CodedWorkflows.Analyzer.NetCoreWindows.Models;
using EventPacket = UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Protocol.OmnisharpWireProtocol.EventPacket;

namespace UiPath.Studio.CodedWorkflows.Analyzer.NetCoreWindows.Interfaces
{
    /// <summary>
    /// The code analyzer's workspace of one project folder: the Roslyn workspace that holds the project, its code
    /// files and references, the language server's events, and its answers to requests by endpoint.
    /// </summary>
    internal interface ICodeAnalyzerWorkspace : IDisposable
    {
        OmniSharpWorkspace InternalWorkspace { get; }

        event EventHandler<EventPacket> EventReceived;

        event EventHandler<WorkspaceChangeEventArgs> WorkspaceChanged;

        Task AddProjectToWorkspace(string projectName, string[] assemblies, AddProjectOptions options);

        Task WaitForProjectInitialization();

        Microsoft.CodeAnalysis.Project GetProject(string projectName);

        Task<TResponse> GetResponse<TRequest, TResponse>(string endpoint, TRequest request);
    }
}
