using System.Threading.Tasks;
using UiPath.Orchestrator.Analytics.Core.Model;

namespace UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories
{
    /// <summary>
    /// The Insights database's settings per tenant.
    /// </summary>
    public interface IAnalyticsSettingsRepository
    {
        /// <summary>
        /// The tenant's setting of that name, or null.
        /// </summary>
        Task<UiAnalyticsSetting> GetUiAnalyticsSetting(int tenantId, string name);
    }
}
