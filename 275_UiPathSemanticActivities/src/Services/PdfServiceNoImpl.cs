/*
 * Implements the PDF service with no behaviour: every query completes immediately with null and
 * filling completes at once. With this implementation, IndicatedDataService skips the PDF text and
 * page steps and falls back to text files, image files or screenshot OCR, and GetPdfInfoAsync
 * always returns null.
 */
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services;

internal class PdfServiceNoImpl : IPdfService
{
    public Task<Schema?> GetSchemaAsync(string pdfFilePath, IUiNodeX? rootNode, CancellationToken token)
        => Task.FromResult<Schema?>(null);

    public Task<Schema?> GetSchemaWithDOMAsync(string pdfFilePath, IUiNodeX? rootNode, CancellationToken token)
        => Task.FromResult<Schema?>(null);

    public Task FillPdfAsync(SchemaMatching matching, CancellationToken token)
        => Task.CompletedTask;

    public Task<DocumentText?> GetDocumentTextAsync(string pdfFilePath, int startPageIndex, int count, CancellationToken token)
        => Task.FromResult<DocumentText?>(null);

    public Task<PdfInfo?> GetPdfBase64Async(string pdfFilePath, int startPageIndex, int count, CancellationToken token)
        => Task.FromResult<PdfInfo?>(null);

    public Task<PdfPageInfo[]?> GetPagesAsBase64Async(string pdfFilePath, int startPageIndex, int count, CancellationToken token)
        => Task.FromResult<PdfPageInfo[]?>(null);

    public Task<IEnumerable<PdfViewerInfo>?> GetViewerInfos(IEnumerable<string> pdfFilePaths, CancellationToken token)
        => Task.FromResult<IEnumerable<PdfViewerInfo>?>(null);
}
