/*
 * Exposes a StudioLicense property that callers can read and replace.
 */
using UiPath.Studio.App.License;

namespace UiPath.Studio.Shell.Licensing
{
    public interface ICachedLicenseService
    {
        StudioLicense License { get; set; }
    }
}
