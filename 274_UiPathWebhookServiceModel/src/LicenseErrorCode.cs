/*
 * License failure reasons with explicit values starting at 1, so a default zero value matches no
 * named member.
 */
namespace UiPath.WebhookService.Model
{
    public enum LicenseErrorCode
    {
        NoLicense = 1,
        LicenseExpired = 2,
        LicenseUnregistered = 3,
        NoAvailableLicenses = 4,
        NotEnoughAvailableSlots = 5,
        NotEnoughRuntimeLicenses = 6,
        LicenseIsAlreadyInUse = 7,
        InvalidRequest = 8,
        SlotsExceedLicenseLimit = 9,
        RuntimeDisabled = 10,
        ExternalNotSupported = 11
    }
}
