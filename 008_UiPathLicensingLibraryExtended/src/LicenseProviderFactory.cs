/*
 * Sets the shared logger from the config, then returns a new LicenseProvider as an already
 * completed task.
 */
using System.Threading.Tasks;
using UiPath.Licensing.Library.Extended.Implementation;

namespace UiPath.Licensing.Library.Extended
{
    public class LicenseProviderFactory : ILicenseProviderFactory
    {
        public Task<ILicenseProvider> CreateAsync(TenantConfig config)
        {
            LoggerProvider.Logger = config.Logger;
            return Task.FromResult((ILicenseProvider)new LicenseProvider(config));
        }
    }
}
