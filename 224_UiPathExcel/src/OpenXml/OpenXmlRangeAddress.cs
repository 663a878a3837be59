/*
 * Stores a range address as a plain sheet name plus a local part, and rebuilds the wrapped,
 * escaped full form on demand.
 */
using UiPath.Excel.Helpers;

namespace UiPath.Excel.OpenXml
{
    internal class OpenXmlRangeAddress
    {
        internal string Sheet { get; }
        internal string LocalAddress { get; }
        /// <summary>
        /// The sheet is always re-wrapped here, even if it arrived unwrapped.
        /// </summary>
        internal string FullAddress => $"{ToFullName(Sheet)}{ExcelConstants.SheetAndAddressSeparator}{LocalAddress}";

        internal OpenXmlRangeAddress(string sheet, string localAddress)
        {
            Sheet = ToSimpleName(sheet);
            // A null local part stays null, which later makes validation fail.
            LocalAddress = localAddress?.RemoveAbsoluteReference();
        }

        /// <summary>
        /// Removes every leading wrapper, at most one trailing wrapper, and turns each EscapedQuote
        /// back into a SingleQuote.
        /// </summary>
        private static string ToSimpleName(string sheetName)
        {
            string trimmedStart = sheetName.TrimStart(ExcelConstants.SheetNameWrapper);
            var isEndWrapped = sheetName.EndsWith(ExcelConstants.SheetNameWrapper.ToString()) ? 1 : 0;
            return trimmedStart
                .Substring(0, trimmedStart.Length - isEndWrapped)
                .Replace(ExcelConstants.EscapedQuote, ExcelConstants.SingleQuote);
        }

        /// <summary>
        /// The reverse of ToSimpleName: escapes each SingleQuote and adds one wrapper at each end.
        /// </summary>
        private static string ToFullName(string sheetName)
        {
            return $"{ExcelConstants.SheetNameWrapper}" +
                $"{sheetName.Replace(ExcelConstants.SingleQuote, ExcelConstants.EscapedQuote)}" +
                $"{ExcelConstants.SheetNameWrapper}";
        }
    }
}
