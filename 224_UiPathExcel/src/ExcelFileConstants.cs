namespace UiPath.Excel;

/// <summary>
/// Please note that this class is only a partial list 
/// see https://learn.microsoft.com/en-us/office/vba/api/overview/excel/object-model for the full list.
/// </summary>
static class ExcelFileConstants
{
    /// <summary>
    /// Extensions carry no leading dot; callers must add one when building file names.
    /// </summary>
    public const string OpenXmlWorkbookExt = "xlsx"; // Not Macro-Enabled
    public const string BinaryWorkbookExt = "xlsb";
    public const string MacroEnabledWorkbookExt = "xlsm"; // Macro-enabled
    public const string OldWorkbookExt = "xls"; // From Excel 97 to 2003;
}
