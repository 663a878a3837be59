using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Active window provider
/// </summary>
internal interface IActiveWindowProvider
{
    /// <summary>
    /// Active window changed event, when the user changes the active window
    /// </summary>
    event EventHandler<EventArgs> ActiveWindowChanged;

    /// <summary>
    /// Start highlight the active window
    /// </summary>
    /// <param name="isSource">True if used when copying, false when pasting.</param>
    /// <returns></returns>
    Task StartHighlightActiveWindowAsync(bool isSource);

    /// <summary>
    /// Stop highlight the active window
    /// </summary>
    void StopHighlightActiveWindow();

    /// <summary>
    /// Gets the last active window data or loads the string content asynchronously
    /// </summary>
    /// <returns>The application data.</returns>
    Task<ActiveWindowData> GetLastActiveWindowDataAsync();

    /// <summary>
    /// Gets the last active window data synchronously
    /// </summary>
    /// <returns>Application Data</returns>
    ActiveWindowData GetLastActiveWindowData();

    /// <summary>
    /// Asynchronously gets the information about the current active window
    /// </summary>
    /// <param name="token">Cancellation token</param>
    /// <param name="canUseLastActiveWindow">Can use last in order to save time</param>
    /// <returns>Active window data</returns>
    Task<ActiveWindowData> GetCurrentActiveWindowDataAsync(CancellationToken token, bool canUseLastActiveWindow = true);

    /// <summary>
    /// Load the active window
    /// </summary>
    /// <returns>The active window data or null</returns>
    Task<ActiveWindowData?> LoadActiveWindowDataAsync();

    /// <summary>
    /// Verify if the last active window data is the same as the current active window data
    /// </summary>
    /// <returns>Cancellation Token</returns>
    Task VerifyLastActiveWindowDataAsync(CancellationToken token);
}
