using System;
using System.Collections.Generic;
using UiPath.Hypervisor.Client.Models;

namespace UiPath.Orchestrator.CloudRobots.Model
{
    /// <summary>
    /// The hypervisor's request for maintenance of host machines of a cloud pool.
    /// </summary>
    public class MaintenanceRequest
    {
        /// <summary>
        /// The hypervisor pool key.
        /// </summary>
        public Guid PoolKey { get; set; }

        public List<string> HostMachineNames { get; set; }

        /// <summary>
        /// Whether the host machines are shut down; unset counts as yes.
        /// </summary>
        public bool? Shutdown { get; set; }

        /// <summary>
        /// What happens to the jobs running on the pool.
        /// </summary>
        public JobStopStrategy JobStopStrategy { get; set; }
    }
}
