using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

/// <summary>
/// Operations to be executed on labels from WorkbookApplication
/// </summary>
public enum ExcelLabelOperation
{
    /// <summary>
    /// None is 0, the default, and performs no operation.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.ExcelLabelOperation_None))] None,
    
    /// <summary>
    /// Add a new ExcelLabel to list OR replace existing value if Label already exists
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.ExcelLabelOperation_Add))] Add,
    
    /// <summary>
    /// Clears the ExcelLabel object
    /// </summary>
    /// <remarks>Not used by the Excel Labels activities</remarks>
    [LocalizedDisplayName(nameof(Resources.ExcelLabelOperation_Clear))] Clear
}
