/*
 * Holds a single in-memory StudioLicense that wizard pages set and read.
 */
using UiPath.Studio.App.License;

namespace UiPath.Studio.Shell.Licensing
{
    public class CachedLicenseService : ICachedLicenseService
    {
        public StudioLicense License { get; set; }
    }
}
