/*
 * Event data with a single Message that starts out null until an object initializer sets it.
 */
namespace UiPath.ClipboardAI.Models;

internal class MessageEventArgs : EventArgs
{
    public string Message { get; init; } = null!;
}
