using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

/// <summary>
/// Types of Excel files that can be saved using Save As Activity
/// Partial list: see https://learn.microsoft.com/en-us/office/vba/api/Excel.XlFileNumber
/// </summary>
public enum ExcelSaveAsType
{
    /// <summary>
    /// Each member corresponds to an ExcelFileConstants extension: xlsx, xlsb, xlsm and xls.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.WorkbookFileType))]
    OpenXmlWorkbook,
    [LocalizedDisplayName(nameof(Resources.BinaryWorkbookFileType))]
    BinaryWorkbook,
    [LocalizedDisplayName(nameof(Resources.MacroEnabledWorkbookFileType))]
    MacroEnabledWorkbook,
    /// <summary>
    /// OldWorkbook is the xls format.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.OldWorkbookFileType))]
    OldWorkbook,
}
