using System;

namespace UiPath.Orchestrator.CloudRobots
{
    /// <summary>
    /// Settings of the cloud robots (bound by the host).
    /// </summary>
    public class CloudRobotsConfig
    {
        /// <summary>
        /// How long a tracked heartbeat of a cloud pool is kept.
        /// </summary>
        public TimeSpan HeartbeatTrackingExpiryTime { get; set; }
    }
}
