using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.CloudRobots.AutoScale.Model;

namespace UiPath.Orchestrator.CloudRobots.AutoScale
{
    /// <summary>
    /// Track heartbeats to provide an estimation of the current server time for cloud pools.
    /// </summary>
    public interface IAutoScaleHeartbeatTracker
    {
        /// <summary>
        /// Track a heartbeat.
        /// </summary>
        /// <param name="templateId">The id of the AutoScaleConfiguration.</param>
        /// <param name="poolKey">The pool key to track.</param>
        /// <param name="specKey">The spec key to track.</param>
        /// <param name="serverTime">The server time.</param>
        Task TrackHeartbeatAsync(long templateId, Guid poolKey, Guid specKey, DateTime serverTime);

        /// <summary>
        /// Get the tracking info.
        /// </summary>
        /// <param name="templateId">The id of the AutoScaleConfiguration.</param>
        /// <returns>The tracking info for the spec.</returns>
        Task<AutoScaleHeartbeatTackingInfo> GetTrackingAsync(long templateId);
    }
}
