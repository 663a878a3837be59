namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Listeners proxy
/// </summary>
internal interface IActiveWindowListenersProxy : IActiveWindowListenerRegistry
{
    /// <summary>
    /// Register a new provider
    /// </summary>
    /// <param name="provider"></param>
    void RegisterProvider(IActiveWindowTriggerProvider provider);
}
