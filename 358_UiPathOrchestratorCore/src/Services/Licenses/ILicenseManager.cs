using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.License;

namespace UiPath.Orchestrator.Core.Services.Licenses
{
    /// <summary>
    /// The tenants' licenses.
    /// </summary>
    public interface ILicenseManager
    {
        /// <summary>
        /// The tenant's license, or null when it has none.
        /// </summary>
        Task<LicenseModel> GetLicenseAsync(int tenantId);
    }
}
