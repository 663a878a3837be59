/*
 * Shared characters and limits for address text and the xlsx grid: separators for sheets, ranges
 * and cell parts, the quoting of sheet names, and the first and last row and column.
 */
namespace UiPath.Excel
{
    static class ExcelConstants
    {
        public static readonly char SheetNameWrapper = '\'';
        public static readonly char MultipleRangesSeparator = ',';
        public static readonly char SheetAndAddressSeparator = '!';
        public static readonly string EscapedQuote = "''";
        public static readonly string SingleQuote = "'";
        public static readonly string AbsoluteCellReference = "$";
        public static readonly string MultipleSheetNamesSeparator = ":";
        public static readonly char LocalAddressSeparator = ':';
        public static readonly int MaxNumberOfMacroArguments = 30;
        public static readonly int FirstRowIndex = 1;
        public static readonly int MinColumnIndex = 1;
        public static readonly string FirstColumnName = "A";
        /// <summary>
        /// XFD is the letter of column 16384. Address parsing pairs it with XslxLastRowIndex to
        /// widen whole-row and whole-column addresses.
        /// </summary>
        public static readonly string XslxMaxColumnName = "XFD";
        public static readonly int XslxMaxColumnIndex = 16384;
        public static readonly int XslxLastRowIndex = 1048576;
        public static readonly char LineBreakChar = '\n';
    }
}
