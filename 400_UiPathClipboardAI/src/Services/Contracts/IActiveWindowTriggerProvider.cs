using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Retrieve information on the last active window
/// </summary>
internal interface IActiveWindowTriggerProvider : IActiveWindowListenerRegistry
{
    /// <summary>
    /// Initializes the trigger provider
    /// </summary>
    void Initialize();

    /// <summary>
    /// Starts listening for events
    /// </summary>
    Task StartAsync();

    /// <summary>
    /// Stops listening to events
    /// </summary>
    void Stop();

    /// <summary>
    /// Returns an indication whether the active node can be retrieved.
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    bool TryGetLastActiveWindow(out FocusedNodeResult result);
}
