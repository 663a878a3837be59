using System;
using System.Collections.Generic;
using UiPath.Orchestrator.Core.AutoScale;
using UiPath.Orchestrator.Core.Model.Machine;

namespace UiPath.Orchestrator.CloudRobots.AutoScale.Model
{
    /// <summary>
    /// Wrapper object used to feed the background job responsible for
    /// orchestating autoscale events upon receiving a heartbeat.
    /// </summary>
    public class HeartbeatInfo
    {
        /// <summary>
        /// Autoscale configuration key.
        /// </summary>
        public Guid Key { get; set; }

        /// <summary>
        /// Hypervisor pool key.
        /// </summary>
        public Guid? PoolKey { get; set; }

        /// <summary>
        /// Hypervisor spec key. Differs from Template.Key.
        /// </summary>
        public Guid? SpecKey { get; set; }

        /// <summary>
        /// Cloud tenant name.
        /// </summary>
        public string TenantKey { get; set; }

        /// <summary>
        /// Cloud account id.
        /// </summary>
        public string AccountId { get; set; }

        /// <summary>
        /// The local client time from the Hypervisor instance that sent the request (aka Hypervisor time).
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Orchestrator resource id.
        /// </summary>
        public long TemplateId { get; set; }

        /// <summary>
        /// The name of the cloud template, used for logging.
        /// </summary>
        public string TemplateName { get; internal set; }

        /// <summary>
        /// Orchestrator tenant id.
        /// </summary>
        public int TenantId { get; set; }

        /// <summary>
        /// Orchestrator license spec key.
        /// </summary>
        public string LicenseKey { get; set; }

        /// <summary>
        /// The orchestrator server local time, can be used to sync time on the Hypervisor.
        /// </summary>
        public DateTime ServerTime { get; set; }

        /// <summary>
        /// Wrapper object used to communicate the machines that
        /// need to be shutdown/removed from the pool following the handling of an incoming heartbeat.
        /// </summary>
        public HeartbeatMachinesInfo MachinesInfo { get; set; }
    }

    /// <summary>
    /// Information about machines that need to be created or deleted following the handling of an incoming heartbeat.
    /// </summary>
    public class HeartbeatMachinesInfo
    {
        /// <summary>
        /// The number of machines to add or remove from the pool based on the incoming heartbeat.
        /// </summary>
        public int MachineCountDelta { get; set; }

        /// <summary>
        /// If there are idle machines and workloads are past the current timeshift, this list will contain the idle machine names which need to be shutdown by the Hypervisor.
        /// </summary>
        public List<string> MachinesToShutdown { get; } = [];

        /// <summary>
        /// If there are machines which should not be on the pool for the current timeshift, this list will contain those machine names and the Hypervisor should delete them from the pool.
        /// </summary>
        public List<string> MachinesToRemove { get; } = [];
    }
}
