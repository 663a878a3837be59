using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Reads cells copied from Excel from the system clipboard and puts text on it.
/// </summary>
internal interface IClipboardService
{
    bool TryGetExcelData(out ExcelLinkAddress excelLinkAddress, out CsvData excelData);

    void SetData(ClipboardData data);
}
