using System.Data;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Exports an open PowerPoint presentation to PDF, reads a table schema from its selection and writes data tables into it.
/// </summary>
internal interface IPowerPointService
{
    bool IsEnabled { get; }

    Task<PdfExportResult> ExportToPdfAsync(IUiNodeX appNode, CancellationToken token);

    Task<string> ExportToPdfAsync(string pptFilePath, int startSlide, int endSlide, CancellationToken token);

    Task<string> ExportToPdfAsync(string pptFilePath, CancellationToken token);

    Task<Schema> GetSchemaBySelectionAsync(IUiNodeX node, CancellationToken token);

    Task WriteSchemaAsync(IUiNodeX node, IDocumentRange range, DataTable[] dataTables, CancellationToken token);
}
