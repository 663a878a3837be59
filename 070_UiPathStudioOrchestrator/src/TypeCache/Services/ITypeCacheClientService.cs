/*
 * Contract for reading packages, one package's activities, and keyword search results from the
 * type cache service. Each call takes an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Orchestrator.TypeCache.Models;

namespace UiPath.Studio.Orchestrator.TypeCache.Services;

public interface ITypeCacheClientService
{
    Task<ActivitiesPackageDto[]> GetActivitiesPackagesAsync(CancellationToken cancellationToken = default(CancellationToken));

    Task<ActivityDto[]> GetPackageActivitiesAsync(int packageId, CancellationToken cancellationToken = default(CancellationToken));

    Task<ActivitiesSearchResultsDto> GetActivitiesAsync(CloudSearchOptions searchOptions, CancellationToken cancellationToken = default(CancellationToken));
}
