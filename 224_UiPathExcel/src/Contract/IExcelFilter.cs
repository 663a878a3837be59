namespace UiPath.Excel.Contract;

/// <summary>
/// A filter that the filter operations apply to one column of a range; built by ExcelFilterFactory.
/// </summary>
public interface IExcelFilter
{
}
