namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Sema self-update manager
/// </summary>
internal interface IAutoUpdateManager : IServiceInitializer
{
    /// <summary>
    /// Gets an indication whether a new update is available.
    /// </summary>
    bool IsUpdateAvailable { get; }

    /// <summary>
    /// Gets the update version
    /// </summary>
    string? UpdateVersion { get; }

    /// <summary>
    /// Gets the current version.
    /// </summary>
    string CurrentVersion { get; }

    /// <summary>
    /// Gets the update message for the new version.
    /// </summary>
    string? UpdateMessage { get; }

    /// <summary>
    /// Update Sema if new version is available
    /// </summary>
    bool ProcessUpdateOnStartup();

    /// <summary>
    /// Update Sema if needed
    /// </summary>
    bool ProcessUpdateIfRequired();

    /// <summary>
    /// Starts running the update process asynchronously.
    /// </summary>
    /// <returns></returns>
    Task StartAsync();

    /// <summary>
    /// Cleans up the current folder from previous versions of Sema
    /// </summary>
    Task CleanupIfRequired();
}
