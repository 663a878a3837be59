using System;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Dtos;

/// <summary>
/// Arguments of the background job that installs a solution; the resources come as the archive's
/// resource JSON, read by the job.
/// </summary>
public class InstallSolutionArgs
{
    public InstallSolutionArgs(Guid deploymentKey, string instanceId, Guid? rootFolderKey)
    {
        DeploymentKey = deploymentKey;
        InstanceId = instanceId;
        RootFolderKey = rootFolderKey;
    }

    public Guid DeploymentKey { get; }

    public string InstanceId { get; }

    public Guid? RootFolderKey { get; }

    public string SolutionResourceJson { get; set; }
}
