using System.Data;
using System.Drawing;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Reads and writes the selected range of an open Excel workbook, or a workbook file.
/// </summary>
internal interface IExcelService
{
    bool IsEnabled { get; }

    Task WriteSchemaAsync(SchemaMatching matching, DataTable[] dataTables, CancellationToken token);

    SheetRangeAddress GetRangeAddress(IUiNodeX node);

    Task<Schema> GetSchemaBySelectionAsync(IUiNodeX node, SheetRangeAddress rangeAddress, Operation operation, CancellationToken token);

    Task<Schema> GetSchemaByFilePathAsync(string filePath, SheetRangeAddress range, CancellationToken token);

    Task<Rectangle> GetSelectionAreaOnScreen(IUiNodeX node, CancellationToken token);
}
