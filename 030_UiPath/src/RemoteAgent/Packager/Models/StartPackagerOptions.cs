using System;
using UiPath.Executor.Debugger.Client.Models;

namespace UiPath.RemoteAgent.Packager.Models;

/// <summary>
/// What the peer asks the packing process to do in its Start command: the project to pack and
/// which steps to run.
/// </summary>
public class StartPackagerOptions
{
    public Guid MasterJobId { get; set; }
    public ProjectStorage ProjectStorage { get; set; }
    public bool ShouldAnalyze { get; set; }
    public bool ShouldPublish { get; set; }
    public string Culture { get; set; }
    public string RobotLogLevel { get; set; }
    public string AppsUrl { get; set; }
}
