using System.Data;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Exports an open Word document to PDF, reads a table schema from its selection and writes data tables into it.
/// </summary>
internal interface IWordService
{
    bool IsEnabled { get; }

    Task<PdfExportResult> ExportToPdfAsync(IUiNodeX appNode, CancellationToken token);

    Task<string> ExportToPdfAsync(string wordFilePath, int startPage, int endPage, CancellationToken token);

    Task<string> ExportToPdfAsync(string wordFilePath, CancellationToken token);

    Task<Schema> GetSchemaBySelectionAsync(IUiNodeX node, CancellationToken token);

    Task WriteSchemaAsync(IUiNodeX node, IDocumentRange range, DataTable[] dataTables, CancellationToken token);
}
