using System;
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.RemoteAgent.Packager.Models;

/// <summary>
/// The job arguments of a packaging job (base64 JSON): the command, the project, the session's hub
/// options (versions the caller speaks, job, culture) and the web backend that holds the project.
/// </summary>
public class PackagerOptions : SignalrDebugOptions, IStudioWebOptions
{
    public string Command { get; set; }
    public string ProjectId { get; set; }
    public bool EnableRobotLogging { get; set; }
    public string BackendUrl { get; set; }
    public string TypeCacheUrl { get; set; }

    /// <summary>The version both sides speak; set by the handler once the versions are checked.</summary>
    public Version ProtocolVersion { get; set; }

    /// <summary>The server's address, as the robot service reports it.</summary>
    public string OrchestratorUrl { get; set; }

    public void SetupUrl(string orchestratorUrl) => OrchestratorUrl = orchestratorUrl;
}
