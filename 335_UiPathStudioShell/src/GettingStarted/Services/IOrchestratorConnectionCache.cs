/*
 * Declares an asynchronous cache of Orchestrator connection entries that can read all entries and
 * add or remove one, each add or remove returning a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Shell.GettingStarted.Services
{
    public interface IOrchestratorConnectionCache
    {
        Task<IEnumerable<OrchestratorConnectionInfo>> GetCacheData();

        Task<bool> RemoveFromCache(OrchestratorConnectionInfo orchestratorConnectionInfo);

        Task<bool> AddToCache(OrchestratorConnectionInfo orchestratorConnectionInfo);
    }
}
