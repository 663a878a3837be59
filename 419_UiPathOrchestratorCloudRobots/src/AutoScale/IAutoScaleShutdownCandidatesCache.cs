using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.CloudRobots.AutoScale
{
    /// <summary>
    /// The host machines of cloud pools that are to be taken out of service.
    /// </summary>
    public interface IAutoScaleShutdownCandidatesCache
    {
        /// <summary>
        /// Records that the hypervisor asks for maintenance of the pool's host machines, with or
        /// without their shutdown.
        /// </summary>
        /// <param name="machineId">The id of the pool's machine template.</param>
        /// <param name="hostMachineNames">The host machines to maintain.</param>
        /// <param name="shutdown">Whether the machines are to be shut down.</param>
        Task RequestMaintenanceAsync(long machineId, IEnumerable<string> hostMachineNames, bool shutdown);
    }
}
