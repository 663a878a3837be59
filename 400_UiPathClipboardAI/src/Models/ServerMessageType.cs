namespace UiPath.ClipboardAI.Models;

/// <summary>
/// Severity of a message from the server.
/// </summary>
internal enum ServerMessageType
{
    /// <summary>
    /// Normal message
    /// </summary>
    Default,

    /// <summary>
    /// Warning message
    /// </summary>
    Warning,

    /// <summary>
    /// Critical message
    /// </summary>
    Error
}
