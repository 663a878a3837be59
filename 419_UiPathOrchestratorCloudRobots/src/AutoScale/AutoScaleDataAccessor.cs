using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.CloudRobots.AutoScale
{
    /// <inheritdoc/>
    public class AutoScaleDataAccessor : IAutoScaleDataAccessor, ITransientDependency
    {
        private readonly IUiPathRepository<UiJob> _jobRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        /// <summary>
        /// The constructor.
        /// </summary>
        public AutoScaleDataAccessor(IUiPathRepository<UiJob> jobRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _jobRepository = jobRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <inheritdoc/>
        public async Task KillRunningJobsOnMachineAsync(long machineId, int tenantId)
        {
            // The hypervisor calls as the host, so the work runs in the machine's tenant; a killed
            // job is Terminating until its robot reports it stopped.
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var runningJobs = await _jobRepository.GetAll()
                    .Where(job => job.TenantId == tenantId && job.MachineId == machineId && job.State == JobState.Running)
                    .ToListAsync();

                foreach (var job in runningJobs)
                {
                    job.State = JobState.Terminating;
                    await _jobRepository.UpdateAsync(job);
                }

                await unitOfWork.CompleteAsync();
            }
        }
    }
}
