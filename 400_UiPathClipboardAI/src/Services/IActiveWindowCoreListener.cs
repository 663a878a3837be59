namespace UiPath.ClipboardAI.Services;

/// <summary>
/// A listener that the active window trigger provider tells of activations; what it hears depends on the kind
/// it also implements (windows, browser tabs).
/// </summary>
internal interface IActiveWindowCoreListener
{
}
