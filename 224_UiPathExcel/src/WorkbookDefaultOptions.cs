/*
 * Mutable workbook default settings, with one shared static instance.
 */
namespace UiPath.Excel
{

    internal class WorkbookDefaultOptions
    {
        /// <summary>
        /// Shared by all callers; null until something assigns it.
        /// </summary>
        internal static WorkbookDefaultOptions ProjectSettings { get; set; }

        public ReadFormattingOptions ReadFormatting { get; set; }

        public bool ShowExcelWindow { get; set; } = true;

        public bool DisplayAlerts { get; set; } = true;

        public ExcelStartMethod ExcelStartMethod { get; set; }

        public int SecondsToWaitForExcel { get; set; }

    }
}
