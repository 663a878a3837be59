/*
 * Internal feature authorization states: one positive value means authorized, zero means
 * undetermined, and negatives name distinct refusal reasons.
 */
namespace UiPath.Core.Licensing
{
    enum FeatureStatus
    {
        Undetermined = 0,
        Authorized = 0x01,
        Expired = -0x01,
        BacktimeCountExceeded = -0x02,
        NotAuthorized = -0x03,
        NotFound = -0x04,
        InvalidLicense = -0x05,
        LicenseReturnedToServer = -0x06
    }
}
