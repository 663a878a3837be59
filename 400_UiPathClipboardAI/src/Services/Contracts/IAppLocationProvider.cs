namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// App location provider
/// </summary>
internal interface IAppLocationProvider
{
    /// <summary>
    /// Get current location of the app
    /// </summary>
    string AppLocation { get; }
}
