/*
 * Async store of known Orchestrator connections; adding and removing report whether the change was
 * saved.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Shell.Onboarding.Services
{
    public interface IOrchestratorConnectionCache
    {
        Task<IEnumerable<OrchestratorConnectionInfo>> GetCacheData();

        Task<bool> RemoveFromCache(OrchestratorConnectionInfo orchestratorConnectionInfo);

        Task<bool> AddToCache(OrchestratorConnectionInfo orchestratorConnectionInfo);
    }
}
