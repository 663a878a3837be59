namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Why a robot session has no usable license; the webhook receivers' model (part 274) has the same
/// values.
/// </summary>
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
