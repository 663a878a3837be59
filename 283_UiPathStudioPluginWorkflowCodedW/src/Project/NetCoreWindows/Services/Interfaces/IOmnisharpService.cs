/*
 * Defines the contract for driving an OmniSharp server. Callers set it up for a project directory
 * and a language, then send requests by endpoint name, either awaited or blocking with a timeout.
 * They can observe workspace changes, raw event packets and status transitions through events.
 */
using System;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using OmniSharp;
using static UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Protocol.OmnisharpWireProtocol;
using UiPath.Studio.CodedWorkflows.Analyzer.NetCoreWindows.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetCoreWindows.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetCoreWindows.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetCoreWindows.Services.Interfaces;

internal interface IOmnisharpService
{
    ICodeAnalyzerWorkspace Workspace { get; }

    OmnisharpStatus OmnisharpStatus { get; }

    event EventHandler<WorkspaceChangeEventArgs> WorkspaceChanged;

    event EventHandler<EventPacket> EventReceived;

    event EventHandler<OmnisharpStatusChangedEventArgs> OmnisharpStatusChanged;

    Task<bool> InitializeForLanguage(string targetDirectory, string projectName, string language = "C#");

    Task<TResponse> SendRequestAsync<TRequest, TResponse>(string endpoint, TRequest request) where TRequest : IRequest;

    /// <summary>
    /// This is the blocking counterpart of SendRequestAsync; additionalTasks is optional and
    /// defaults to null.
    /// </summary>
    TResponse SendRequest<TRequest, TResponse>(string endpoint, TRequest request, TimeSpan timeout, Task[] additionalTasks = null) where TRequest : IRequest;

    /// <summary>
    /// projectName is optional and defaults to null.
    /// </summary>
    void UpdateAndNotifySubscribers(OmnisharpStatus status, string projectName = null);
}
