/*
 * Holds shared relative API paths for license activation and allocation, plus a prefix for
 * unexpected-error messages.
 */
namespace UiPath.Licensing.Library.Extended.Utilities;

internal static class LicenseConstants
{
    public const string ActivationUri = "api/license/activation";
    public const string AllocationUri = "api/allocate-license";
    public const string UnexpectedExceptionMessage = "Unexpected exception:";
}
