/*
 * Translates the library's CopyPasteRangeOptions into the Excel interop XlPasteType expected by a
 * range paste call.
 */
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    internal static class CopyPasteExtensionMethods
    {
        /// <summary>
        /// Returns the equivalent of <see cref="CopyPasteRangeOptions"/> in Excel type <see cref="XlPasteType"/>
        /// </summary>
        public static XlPasteType GetExcelFormat(this CopyPasteRangeOptions options)
        {
            switch (options)
            {
                case CopyPasteRangeOptions.Formulas:
                    return XlPasteType.xlPasteFormulas;
                case CopyPasteRangeOptions.Values:
                    return XlPasteType.xlPasteValues;
                case CopyPasteRangeOptions.Formats:
                    return XlPasteType.xlPasteFormats;
                // All, and any value without its own case, fall through to xlPasteAll, so an
                // unknown option pastes everything instead of throwing.
                case CopyPasteRangeOptions.All:
                default:
                    return XlPasteType.xlPasteAll;
            }
        }
    }
}
