using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Orchestrator.Cloud.Services
{
    /// <summary>
    /// Provides access for cloud services.
    /// </summary>
    public interface ICloudFacade
    {
        /// <summary>
        /// Initializes the UI.
        /// </summary>
        void InitializeUi();

        /// <summary>
        /// Refreshes cloud resources.
        /// </summary>
        /// <param name="forced">True to force refresh, false otherwise.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The refresh task.</returns>
        Task RefreshAsync(bool forced = true, CancellationToken cancellationToken = default(CancellationToken));
    }
}
