/*
 * Port check outcome: valid, out of range, unusable for HTTPS, or taken.
 */
namespace UiPath.Common.Validations
{
    public enum PortStatus
    {
        Valid = 0,
        BadRange = 1,
        InvalidForHttps = 2,
        PortUsedByOtherApp = 3,
    }
}
