using System;
using System.Collections.Generic;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Dtos;

/// <summary>
/// Arguments of an uninstall: the deployment instance and the resources to remove.
/// </summary>
public class UninstallSolutionArgs
{
    public Guid DeploymentKey { get; set; }

    public string InstanceId { get; set; }

    public List<BaseResourceIdentifier> ResourceIdentifiers { get; set; } = new();
}
