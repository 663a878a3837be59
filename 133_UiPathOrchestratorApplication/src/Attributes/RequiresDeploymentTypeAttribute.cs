using System;
using UiPath.Orchestrator.Application.Configuration;

namespace UiPath.Orchestrator.Application.Attributes;

/// <summary>
/// Marks a controller or action that is offered only on the given kind of installation.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
public sealed class RequiresDeploymentTypeAttribute : Attribute
{
    public RequiresDeploymentTypeAttribute(DeploymentType deploymentType)
    {
        DeploymentType = deploymentType;
    }

    public DeploymentType DeploymentType { get; }
}
