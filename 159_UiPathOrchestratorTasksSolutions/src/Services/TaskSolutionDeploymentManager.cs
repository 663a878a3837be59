using System;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources.Metadata.V1;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model.AutomationSolutions;

namespace UiPath.Orchestrator.Tasks.Solutions.Services
{
    /// <summary>
    /// Records the deployments of task solutions, one per deployment key and instance.
    /// </summary>
    public class TaskSolutionDeploymentManager : ITransientDependency
    {
        private readonly IRepository<SolutionDeployment, long> _deploymentRepository;

        public TaskSolutionDeploymentManager(IRepository<SolutionDeployment, long> deploymentRepository)
        {
            _deploymentRepository = deploymentRepository;
        }

        public virtual Task AddAsync(Guid deploymentKey, string instanceId, Guid? rootFolderKey, SolutionMetadataDto metadata, DeploymentType deploymentType)
        {
            return _deploymentRepository.InsertAsync(new SolutionDeployment
            {
                DeploymentKey = deploymentKey,
                InstanceId = instanceId,
                RootFolderKey = rootFolderKey,
                SolutionKey = metadata.SolutionKey,
                SolutionName = metadata.SolutionName,
                SolutionVersion = metadata.SolutionVersion,
                Type = deploymentType,
            });
        }

        public virtual Task<SolutionDeployment> GetAsync(Guid deploymentKey, string instanceId)
        {
            return _deploymentRepository.FirstOrDefaultAsync(d => d.DeploymentKey == deploymentKey && d.InstanceId == instanceId);
        }

        /// <summary>
        /// Marks the deployment committed; throws not found for a deployment never recorded.
        /// </summary>
        public virtual async Task CommitAsync(Guid deploymentKey, string instanceId)
        {
            var deployment = await GetAsync(deploymentKey, instanceId)
                ?? throw new NotFoundException(typeof(SolutionDeployment));
            deployment.IsCommitted = true;
            await _deploymentRepository.UpdateAsync(deployment);
        }

        public virtual Task RemoveAsync(Guid deploymentKey, string instanceId)
        {
            return _deploymentRepository.DeleteAsync(d => d.DeploymentKey == deploymentKey && d.InstanceId == instanceId);
        }
    }
}
