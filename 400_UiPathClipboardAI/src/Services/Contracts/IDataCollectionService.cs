using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Service that submits data collection to the backend.
/// </summary>
internal interface IDataCollectionService
{
    /// <summary>
    /// Send the data collection to UiPath server.
    /// </summary>
    Task SendDataCollectionAsync(DataCollectionRequest request, CancellationToken token = default);

}
