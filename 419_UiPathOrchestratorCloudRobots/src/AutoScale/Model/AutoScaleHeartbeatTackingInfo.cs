using System;

namespace UiPath.Orchestrator.CloudRobots.AutoScale.Model
{
    /// <summary>
    /// Info about a tracked heartbeat.
    /// </summary>
    public class AutoScaleHeartbeatTackingInfo
    {
        /// <summary>
        /// The pool key.
        /// </summary>
        public Guid PoolKey { get; set; }

        /// <summary>
        /// The spec key.
        /// </summary>
        public Guid SpecKey { get; set; }

        /// <summary>
        /// The last heartbeat server time.
        /// </summary>
        public DateTime ServerTime { get; set; }
    }
}
