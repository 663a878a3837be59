/*
 * Contract for searching a type cache: list activities packages, list the activities of one
 * package, or search activities with cloud search options, with some package ids excluded.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Orchestrator.TypeCache.Models;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache
{
    public interface ITypeCacheSearchService
    {
        IReadOnlyCollection<string> ExcludedPackageIds { get; }

        /// <summary>
        /// Each asynchronous member takes an optional cancellation token that defaults to
        /// CancellationToken.None, so callers can omit it.
        /// </summary>
        Task<ActivitiesPackageDto[]> GetActivitiesPackagesAsync(CancellationToken cancellationToken = default);

        Task<IEnumerable<ActivityModel>> GetPackageActivitiesAsync(ActivitiesPackageDto package,
            CancellationToken cancellationToken = default);

        Task<IEnumerable<ActivityModel>> GetActivitiesAsync(CloudSearchOptions searchOptions,
            CancellationToken cancellationToken = default);
    }
}
