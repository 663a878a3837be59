using UiPath.Studio.Entities.Desktop.Common.Services;
using UiPath.Studio.OnlineServices.Services;

namespace UiPath.Studio.Orchestrator.Entities.Services
{
    /// <summary>
    /// The entities service, refreshed with the other cloud services from the connection settings.
    /// </summary>
    public interface ICloudEntitiesService : IEntitiesService, ICloudService
    {
    }
}
