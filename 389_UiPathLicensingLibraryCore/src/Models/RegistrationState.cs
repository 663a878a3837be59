/*
 * Local license state: zero means no license, positive values are active, negative values are
 * failures.
 */
namespace UiPath.Licensing.Library.Core.Models
{
	public enum RegistrationState
	{
		NoLicenseAvailable = 0,
		ActiveLicense = 1,
		ActiveLicenseInGracePeriod = 2,
		LicenseExpired = -1,
		BeforeStartDate = -2,
		SystemTimeTampering = -3,
		InvalidLicense = -4,
		LicenseDisabled = -5,
	}
}
