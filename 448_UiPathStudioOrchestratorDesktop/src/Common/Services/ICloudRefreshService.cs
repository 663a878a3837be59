using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;

namespace UiPath.Studio.Orchestrator.Desktop.Common.Services
{
    /// <summary>
    /// Refreshes every cloud service (folders, entities, ...) from the connection settings.
    /// </summary>
    public interface ICloudRefreshService
    {
        Task RefreshAllAsync(IOnlineServicesConnectionSettings connectionSettings, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Refreshes the services registered in the cloud services repository, one after the other.
    /// </summary>
    public sealed class CloudRefreshService : ICloudRefreshService
    {
        private readonly ICloudServicesRepository _cloudServicesRepository;

        public CloudRefreshService(ICloudServicesRepository cloudServicesRepository)
        {
            _cloudServicesRepository = cloudServicesRepository;
        }

        public Task RefreshAllAsync(IOnlineServicesConnectionSettings connectionSettings, CancellationToken cancellationToken = default) =>
            _cloudServicesRepository.RefreshAllAsync(connectionSettings, cancellationToken);
    }
}
