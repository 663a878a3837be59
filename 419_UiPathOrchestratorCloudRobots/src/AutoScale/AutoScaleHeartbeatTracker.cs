/*
 * Keeps the last heartbeat seen for each template id in a cache named after the tracker, so a
 * later read can recover the pool key, spec key and server time that came with it. Each write
 * replaces the previous entry for that id and restarts its expiry window, taken from the
 * configured heartbeat tracking expiry time. Once that window passes without a new heartbeat,
 * reads for the id return null.
 */
using System;
using Abp.Runtime.Caching;
using Microsoft.Extensions.Options;
using System.Threading.Tasks;
using UiPath.Orchestrator.CloudRobots.AutoScale.Model;

namespace UiPath.Orchestrator.CloudRobots.AutoScale
{
    /// <inheritdoc/>
    public class AutoScaleHeartbeatTracker : IAutoScaleHeartbeatTracker
    {
        private readonly ITypedCache<long, AutoScaleHeartbeatTackingInfo> _cache;
        private readonly CloudRobotsConfig _cloudRobotsConfig;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="cloudRobotsConfig">The configuration options.</param>
        public AutoScaleHeartbeatTracker(ICacheManager cacheManager, IOptions<CloudRobotsConfig> cloudRobotsConfig)
        {
            _cache = cacheManager.GetCache<long, AutoScaleHeartbeatTackingInfo>(nameof(AutoScaleHeartbeatTracker));
            _cloudRobotsConfig = cloudRobotsConfig.Value;
        }

        /// <inheritdoc/>
        public async Task<AutoScaleHeartbeatTackingInfo> GetTrackingAsync(long templateId)
        {
            // Yields null both when no heartbeat was ever tracked for the id and when its entry
            // has expired.
            var info = await _cache.GetOrDefaultAsync(templateId);

            return info ?? null;
        }

        /// <inheritdoc/>
        public async Task TrackHeartbeatAsync(long templateId, Guid poolKey, Guid specKey, DateTime serverTime)
        {
            // The expiry is absolute and measured from this write, so a steady stream of
            // heartbeats keeps the entry alive indefinitely.
            await _cache.SetAsync(
                templateId,
                new AutoScaleHeartbeatTackingInfo
                {
                    PoolKey = poolKey,
                    SpecKey = specKey,
                    ServerTime = serverTime
                },
                absoluteExpireTime: DateTimeOffset.UtcNow.Add(_cloudRobotsConfig.HeartbeatTrackingExpiryTime));
        }
    }
}
