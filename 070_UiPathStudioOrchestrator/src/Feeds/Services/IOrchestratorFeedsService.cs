using UiPath.Studio.OnlineServices.Services;

namespace UiPath.Studio.Orchestrator.Feeds.Services
{
    /// <summary>
    /// The package feeds of the connected server, refreshed with the other cloud services.
    /// </summary>
    public interface IOrchestratorFeedsService : ICloudService
    {
    }
}
