using System.Threading.Tasks;

namespace UiPath.Orchestrator.CloudRobots.AutoScale
{
    /// <summary>
    /// The database work of autoscaling.
    /// </summary>
    public interface IAutoScaleDataAccessor
    {
        /// <summary>
        /// Kills the jobs running on the machine.
        /// </summary>
        /// <param name="machineId">The machine id.</param>
        /// <param name="tenantId">The tenant of the machine.</param>
        Task KillRunningJobsOnMachineAsync(long machineId, int tenantId);
    }
}
