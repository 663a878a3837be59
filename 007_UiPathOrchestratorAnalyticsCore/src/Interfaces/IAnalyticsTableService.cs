using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses;

namespace UiPath.Orchestrator.Analytics.Core.Interfaces
{
    /// <summary>
    /// Transient, so each resolve gets a fresh instance.
    /// </summary>
    public interface IAnalyticsTableService : ITransientDependency
    {
        /// <summary>
        /// Checks TableExists on all analytics tables and builds (createTable APi request) any missing ones
        /// </summary>
        /// <returns>A list of Elasticubes on any of whose datasets missing tables were found.</returns>
        Task<List<GetElasticubesResponse>> MonitorTableSourceAndCreateMissingTablesAsync(List<IAnalyticsTableSource> tableSources);
    }
}
