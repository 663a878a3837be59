using System;

namespace UiPath.Orchestrator.CloudRobots.AutoScale.Model
{
    /// <summary>
    /// Wrapper class to communicate to the Hypervisor that it needs to update the pool spec.
    /// </summary>
    public class UpdateSpecInfo
    {
        /// <summary>
        /// Hypervisor pool key.
        /// </summary>
        public Guid PoolKey { get; set; }

        /// <summary>
        /// Hypervisor spec key. Differs from Template.Key.
        /// </summary>
        public Guid SpecKey { get; set; }

        /// <summary>
        /// Orchestrator license spec key.
        /// </summary>
        public string LicenseKey { get; set; }
    }
}
