using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Service that submits data collection to the backend.
/// </summary>
internal interface IDiagnosticsService
{
    /// <summary>
    /// Called when user requests data collection to be submit.
    /// </summary>
    void SaveDataCollectionRequest(DataCollectionRequest request);

    /// <summary>
    /// Returns true if last session has data collection to be submit.
    /// </summary>
    bool HasDataCollection();

    /// <summary>
    /// Called when the user wants to consume the data collection, adding a description to it.
    /// </summary>
    Task SendDataCollectionDiagnosticsAsync(string description, CancellationToken token);

    /// <summary>
    /// Downloads the data collection archive.
    /// </summary>
    /// <returns></returns>
    bool DownloadDataCollectionArchive();
}
