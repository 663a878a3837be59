using System;
using System.Collections.Generic;
using UiPath.Orchestrator.AutomationSolutions.Core.Enums;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Dtos;

/// <summary>
/// The outcome of installing or uninstalling a solution, with the messages about it.
/// </summary>
public class SolutionResult
{
    public Guid DeploymentKey { get; set; }

    public string InstanceId { get; set; }

    /// <summary>
    /// The service that reports the result.
    /// </summary>
    public string ServiceType { get; set; }

    public SolutionStatus Status { get; set; }

    public List<ServiceMessage> ServiceMessages { get; set; } = new();

    public static SolutionResult Installing(Guid deploymentKey, string instanceId, string serviceType)
        => Create(deploymentKey, instanceId, serviceType, SolutionStatus.Installing);

    public static SolutionResult Uninstalling(Guid deploymentKey, string instanceId, string serviceType)
        => Create(deploymentKey, instanceId, serviceType, SolutionStatus.Uninstalling);

    public static SolutionResult UninstallError(Guid deploymentKey, string instanceId, string serviceType, List<ServiceMessage> errors)
    {
        var result = Create(deploymentKey, instanceId, serviceType, SolutionStatus.UninstallError);
        result.ServiceMessages = errors ?? new();
        return result;
    }

    private static SolutionResult Create(Guid deploymentKey, string instanceId, string serviceType, SolutionStatus status)
        => new() { DeploymentKey = deploymentKey, InstanceId = instanceId, ServiceType = serviceType, Status = status };
}
