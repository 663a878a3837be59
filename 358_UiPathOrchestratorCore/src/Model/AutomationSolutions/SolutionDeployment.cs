using System;
using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.AutomationSolutions
{
    /// <summary>
    /// A deployment of a solution instance, recorded when its install is requested and committed
    /// once the deployment succeeded.
    /// </summary>
    public class SolutionDeployment : Entity<long>
    {
        public Guid DeploymentKey { get; set; }

        public string InstanceId { get; set; }

        public Guid? RootFolderKey { get; set; }

        public Guid SolutionKey { get; set; }

        public string SolutionName { get; set; }

        public string SolutionVersion { get; set; }

        public DeploymentType Type { get; set; }

        public bool IsCommitted { get; set; }
    }
}
