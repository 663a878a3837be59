/*
 * Relative endpoint paths with no leading slash, plus a prefix for unexpected-exception messages.
 */
namespace UiPath.Licensing.Library.Core.Utilities
{
	internal static class LicenseConstants
    {
        public const string ActivationUri = "api/license/activation";
        public const string DigitalSalesOpUri = "api/dso";
        public const string UnexpectedExceptionMessage = "Unexpected exception:";
    }
}
