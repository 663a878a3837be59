/*
 * Tests whether a raw COM cell value is one of the CVErrEnum error codes.
 */
using System;
namespace UiPath.Excel
{
    internal static class CellErrorHelper
    {
        public static bool IsCellError(object cellValue)
        {
            // Only a boxed int qualifies, so a double or string cell value returns false even if
            // its number matches an error code.
            return cellValue is int && Enum.IsDefined(typeof(CVErrEnum), cellValue);
        }

        public static bool IsCellError(object cellValue, CVErrEnum error)
        {
            return cellValue is int && (int)cellValue == (int)error; 
        }
    }
}
