/*
 * Describes the OmniSharp server connection. Initialize reports success as a boolean, and status
 * and indexing can be read as properties. Requests are sent by command name, either expecting a
 * typed reply or none. Server events arrive through EventReceived, and a separate event announces
 * that the server started.
 */
using System;
using System.Threading.Tasks;
using static UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Protocol.OmnisharpWireProtocol;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;

internal interface IOmnisharpService
{
    event EventHandler<EventPacket> EventReceived;


    /// <summary>
    /// Start the OmniSharp Server for a given folder
    /// </summary>
    Task<bool> Initialize();
    bool IsFullyIndexed { get; }
    OmnisharpStatus OmnisharpStatus { get; }

    /// <summary>
    /// Returns the reply as T; the overload below completes without a value.
    /// </summary>
    Task<T> SendRequest<T>(string command, object request);
    Task SendRequest(string command, object request);
    event EventHandler<OmnisharpStartedEventArgs> OmnisharpStarted;
}
