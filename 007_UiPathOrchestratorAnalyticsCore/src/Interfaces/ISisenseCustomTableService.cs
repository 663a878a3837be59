/*
 * Per-tenant values: how many custom tables exist, and a threshold for them.
 */
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Analytics.Core.Interfaces
{
    public interface ISisenseCustomTableService
    {
        Task<int> GetCustomTableCountAsync(int tenantId);
        Task<int> GetCustomTableThresholdAsync(int tenantId);
    }
}
