using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.License;

namespace UiPath.Orchestrator.Core.Services.Licenses
{
    /// <summary>
    /// The host's license.
    /// </summary>
    public interface IHostLicenseManager
    {
        /// <summary>
        /// The active host license, or null when the host has none.
        /// </summary>
        Task<LicenseModel> GetActiveHostLicenseAsync();
    }
}
