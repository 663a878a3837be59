/*
 * Settings given to LicenseProviderFactory.CreateAsync, which installs Logger as the shared
 * library logger and passes the whole object on to LicenseProvider.
 */
using UiPath.Licensing.Library.Core;
using UiPath.Licensing.Library.Core.Models;

namespace UiPath.Licensing.Library.Extended
{
    public class TenantConfig
    {
        public ILicensePersistService LicensePersistService { get; set; }
        public ILicenseLibraryLogger Logger { get; set; }
        public string UserName { get; set; }
        public ProxySettings ProxySettings { get; set; }
    }
}
