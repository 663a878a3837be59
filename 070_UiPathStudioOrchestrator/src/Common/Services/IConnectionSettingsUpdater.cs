using System.Threading.Tasks;
using UiPath.Studio.OnlineServices.Models;

namespace UiPath.Studio.Orchestrator.Common.Services
{
    /// <summary>
    /// Updates Orchestrator connection settings.
    /// </summary>
    public interface IConnectionSettingsUpdater
    {
        /// <summary>
        /// Updates connection settings.
        /// </summary>
        /// <param name="confirmationMessage">Optional confirmation message.</param>
        /// <returns>New connection settings AND whether the settings have changed or not.</returns>
        Task<(IOnlineServicesConnectionSettings NewSettings, bool IsUpdated)> UpdateAsync(string confirmationMessage);
    }
}
