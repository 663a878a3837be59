using System;
using System.Collections.Generic;

namespace UiPath.RemoteAgent.Packager.Models;

/// <summary>
/// The job arguments of a packaging job (base64 JSON): the command, the project, the protocol
/// versions the caller speaks and the server that hosts the job.
/// </summary>
public class PackagerOptions
{
    public string Command { get; set; }
    public string ProjectId { get; set; }
    public Guid MasterJobId { get; set; }
    public string Culture { get; set; }
    public IEnumerable<string> SupportedProtocolVersions { get; set; }
    public bool EnableRobotLogging { get; set; }

    /// <summary>The version both sides speak; set by the handler once the versions are checked.</summary>
    public Version ProtocolVersion { get; set; }

    /// <summary>The server's address, as the robot service reports it.</summary>
    public string OrchestratorUrl { get; set; }

    public void SetupUrl(string orchestratorUrl) => OrchestratorUrl = orchestratorUrl;
}
