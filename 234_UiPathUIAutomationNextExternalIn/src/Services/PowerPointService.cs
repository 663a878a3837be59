/*
 * Gives callers PowerPoint PDF export, schema detection and schema writing, all gated on the
 * PowerPoint package being available. Each call gets the window handle from a UI node through the
 * driver, or names a temp PDF for file exports, then delegates to a PowerPointClientWrapper. The
 * wrapper is built on first use. When the package is unavailable, methods return null or do
 * nothing and never create the client.
 */
using UiPath.Presentations.Activities.Design.Client;
using UiPath.Presentations.Activities.Design.Client.Contracts;
using UiPath.Semantic.Activities.Models;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal class PowerPointService : IPowerPointService
{
    private readonly IDriverAsyncService _driverAsyncService;
    private readonly IExternalPackagesService _externalPackagesService;
    private readonly IFileSystemService _fileSystemService;

    /// <summary>
    /// Built by GetWrapper on first use, so the factory's client is created only once an enabled
    /// call needs it.
    /// </summary>
    private PowerPointClientWrapper? _clientWrapper;
    private IPowerPointClientFactory _clientFactory;

    /// <summary>
    /// Passed with true to GetTempFileName to name each exported PDF; WordService uses the same
    /// format.
    /// </summary>
    private const string TempPdfFileNameFormat = "UiPath_ClipboardAI_Last_{0}.pdf";

    public PowerPointService(IDriverAsyncService driverAsyncService, IFileSystemService fileSystemService, IExternalPackagesService externalPackagesService, IPowerPointClientFactory clientFactory)
    {
        _driverAsyncService = driverAsyncService;
        _externalPackagesService = externalPackagesService;
        _fileSystemService = fileSystemService;
        _clientFactory = clientFactory;
    }

    public bool IsEnabled => _externalPackagesService.IsPowerPointAvailable;

    public async Task<PdfExportResult?> ExportToPdfAsync(IUiNodeX appNode, CancellationToken token)
    {
        if (!IsEnabled)
        {
            return null;
        }

        // The window handle tells the client which open presentation to export and read.
        var hWnd = await _driverAsyncService.GetValueAsync<int>(appNode, UiNodeAttribute.WindowHandle);
        var fPath = _fileSystemService.GetTempFileName(TempPdfFileNameFormat, true);

        return await GetWrapper().ExportToPdfAsync(hWnd, fPath, token);
    }

    /// <summary>
    /// Exports the zero-based slide range to a temp file and returns its path, or returns null when
    /// PowerPoint is unavailable.
    /// </summary>
    public async Task<string?> ExportToPdfAsync(string pptFilePath, int startSlide, int endSlide, CancellationToken token)
    {
        if (!IsEnabled)
        {
            return null;
        }

        var fPath = _fileSystemService.GetTempFileName(TempPdfFileNameFormat, true);

        await GetWrapper().ExportToPdfAsync(pptFilePath, fPath, startSlide, endSlide, token);
        return fPath;
    }

    public Task<string?> ExportToPdfAsync(string pptFilePath, CancellationToken token) =>
        ExportToPdfAsync(pptFilePath, -1, -1, token); // explicitly exports entire presentation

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
    /// Returns without writing when disabled, and callers get no signal that nothing happened.
    /// </summary>
    public async Task WriteSchemaAsync(IUiNodeX node, IDocumentRange selection, DataTable[] dataTables, CancellationToken token)
    {
        if (!IsEnabled)
        {
            return;
        }

        int hWnd = await _driverAsyncService.GetValueAsync<int>(node, UiNodeAttribute.WindowHandle);
        await GetWrapper().WriteSchemaAsync(hWnd, selection, dataTables, token);
    }

    /// <summary>
    /// ??= creates the wrapper on the first call and returns the same instance after that.
    /// </summary>
    private PowerPointClientWrapper GetWrapper() =>
        _clientWrapper ??= new(_clientFactory);
}
