using System.Threading.Tasks;
using UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Analytics.Core.Model;

namespace UiPath.Orchestrator.Analytics.Core.Services
{
    /// <summary>
    /// The Insights database's dataset rows.
    /// </summary>
    public class AnalyticsDatasetManager : AnalyticsEntityManager<UiAnalyticsDataset>
    {
        public AnalyticsDatasetManager(IUiPathAnalyticsRepository<UiAnalyticsDataset> datasetsRepository)
            : base(datasetsRepository)
        {
        }

        public virtual Task<UiAnalyticsDataset> AddDatasetAsync(UiAnalyticsDataset dataset)
        {
            return CreateAsync(dataset);
        }
    }
}
