/*
 * Gives callers Word PDF export, schema detection and schema writing, all gated on the Word
 * package being available. Each call gets the window handle from a UI node through the driver, or
 * names a temp PDF for file exports, then delegates to a WordClientWrapper. The wrapper is created
 * on first use. When the package is unavailable, methods return null or do nothing and never
 * create the client.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal class WordService : IWordService
{
    private readonly IDriverAsyncService _driverAsyncService;
    private readonly IExternalPackagesService _externalPackagesService;
    private readonly IFileSystemService _fileSystemService;
    private readonly IWordClientFactory _clientFactory;
    /// <summary>
    /// Built by GetWrapper on first use, so the Word client is created only once an enabled call
    /// needs it.
    /// </summary>
    private WordClientWrapper? _clientWrapper;

    /// <summary>
    /// Passed with true to GetTempFileName for every exported PDF; PowerPointService uses the same
    /// format.
    /// </summary>
    private const string TempPdfFileNameFormat = "UiPath_ClipboardAI_Last_{0}.pdf";

    public WordService(IDriverAsyncService driverAsyncService, IFileSystemService fileSystemService, IExternalPackagesService externalPackagesService, IWordClientFactory clientFactory)
    {
        _driverAsyncService = driverAsyncService;
        _externalPackagesService = externalPackagesService;
        _fileSystemService = fileSystemService;
        _clientFactory = clientFactory;
    }

    public bool IsEnabled => _externalPackagesService.IsWordAvailable;

    public async Task<PdfExportResult?> ExportToPdfAsync(IUiNodeX appNode, CancellationToken token)
    {
        if (!IsEnabled)
        {
            return null;
        }

        // The window handle tells the client which open document to export and read.
        var hWnd = await _driverAsyncService.GetValueAsync<int>(appNode, UiNodeAttribute.WindowHandle);
        var fPath = _fileSystemService.GetTempFileName(TempPdfFileNameFormat, true);

        return await GetWrapper().ExportToPdfAsync(hWnd, fPath, token);
    }

    /// <summary>
    /// Exports the zero-based page range to a temp file and returns its path, or returns null when
    /// Word is unavailable.
    /// </summary>
    public async Task<string?> ExportToPdfAsync(string wordFilePath, int startPage, int endPage, CancellationToken token)
    {
        if (!IsEnabled)
        {
            return null;
        }

        var fPath = _fileSystemService.GetTempFileName(TempPdfFileNameFormat, true);

        await GetWrapper().ExportToPdfAsync(wordFilePath, fPath, startPage, endPage, token);
        return fPath;
    }

    public Task<string?> ExportToPdfAsync(string wordFilePath, CancellationToken token) =>
        ExportToPdfAsync(wordFilePath, -1, -1, token); // explicitly exports entire document

    public async Task<Schema?> GetSchemaBySelectionAsync(IUiNodeX node, CancellationToken token)
    {
        if (!IsEnabled)
        {
            return null;
        }

        int hWnd = await _driverAsyncService.GetValueAsync<int>(node, UiNodeAttribute.WindowHandle);
        return await GetWrapper().GetSchemaBySelectionAsync(hWnd, token);
    }

    /// <summary>
    /// Returns without writing when disabled, and callers get no signal that nothing changed.
    /// </summary>
    public async Task WriteSchemaAsync(IUiNodeX node, IDocumentRange range, DataTable[] dataTables, CancellationToken token)
    {
        if (!IsEnabled)
        {
            return;
        }

        int hWnd = await _driverAsyncService.GetValueAsync<int>(node, UiNodeAttribute.WindowHandle);
        await GetWrapper().WriteSchemaAsync(hWnd, range, dataTables, token);
    }

    /// <summary>
    /// ??= creates the wrapper on the first call and reuses it afterwards.
    /// </summary>
    private WordClientWrapper GetWrapper() => 
        _clientWrapper ??= new(_clientFactory);
}
