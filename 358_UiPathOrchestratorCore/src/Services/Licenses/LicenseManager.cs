using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Core.Model.License;

namespace UiPath.Orchestrator.Core.Services.Licenses
{
    /// <summary>
    /// The host's and the tenants' licenses. A license is issued and signed by the licensing
    /// service; this manager verifies none, so every tenant and the host answer as having no
    /// license, and every license check refuses.
    /// </summary>
    public class LicenseManager : ILicenseManager, IHostLicenseManager, ITransientDependency
    {
        public Task<LicenseModel> GetLicenseAsync(int tenantId) => Task.FromResult<LicenseModel>(null);

        public Task<LicenseModel> GetActiveHostLicenseAsync() => Task.FromResult<LicenseModel>(null);
    }
}
