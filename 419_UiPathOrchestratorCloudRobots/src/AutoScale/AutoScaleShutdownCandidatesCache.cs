using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Runtime.Caching;

namespace UiPath.Orchestrator.CloudRobots.AutoScale
{
    /// <inheritdoc/>
    public class AutoScaleShutdownCandidatesCache : IAutoScaleShutdownCandidatesCache, ITransientDependency
    {
        private readonly ITypedCache<long, Dictionary<string, bool>> _cache;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="cacheManager">The cache manager.</param>
        public AutoScaleShutdownCandidatesCache(ICacheManager cacheManager)
        {
            // Keyed by the pool's machine id; each entry maps a host machine name to whether it is
            // to be shut down.
            _cache = cacheManager.GetCache<long, Dictionary<string, bool>>(nameof(AutoScaleShutdownCandidatesCache));
        }

        /// <inheritdoc/>
        public async Task RequestMaintenanceAsync(long machineId, IEnumerable<string> hostMachineNames, bool shutdown)
        {
            // A later request for the same host machine replaces its shutdown flag; the other
            // machines already requested stay.
            var candidates = await _cache.GetOrDefaultAsync(machineId) ?? new Dictionary<string, bool>();
            foreach (var hostMachineName in hostMachineNames ?? [])
            {
                candidates[hostMachineName] = shutdown;
            }

            await _cache.SetAsync(machineId, candidates);
        }
    }
}
