/*
 * Removes every '$' from an A1 address, so "$B$3" becomes "B3".
 */
namespace UiPath.Excel
{
    static class AddressExtensionMethods
    {
        public static string RemoveAbsoluteReference(this string localAddress)
        {
            return localAddress.Replace(ExcelConstants.AbsoluteCellReference, string.Empty);
        }
    }
}
