using System.Collections.Generic;
namespace UiPath.Excel.Helpers;

/// <summary>
/// Outcome of searching instances for a workbook.
/// </summary>
internal class ExcelAnalyzerResult
{
    public ExcelInstanceDetails ExcelInstance { get; set; }
    public WorkbookDetails FoundWorkbook { get; set; }
    /// <summary>
    /// Whether the searched document was found open.
    /// </summary>
    public bool DocumentIsOpen { get; set; }
    /// <summary>
    /// The running instances that must be closed before the document is opened.
    /// </summary>
    public IList<ExcelInstanceDetails> NeedToQuitInstances { get; set; } = new List<ExcelInstanceDetails>();
}
