namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Active window listeners registry
/// </summary>
internal interface IActiveWindowListenerRegistry
{
    /// <summary>
    /// Registers a new listener
    /// </summary>
    /// <param name="listener"></param>
    void RegisterListener(IActiveWindowCoreListener listener);
}
