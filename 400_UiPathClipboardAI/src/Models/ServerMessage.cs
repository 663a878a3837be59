/*
 * A mutable server message: id, optional text and title, severity, and flags for a close request
 * and for skipping.
 */
namespace UiPath.ClipboardAI.Models;

internal class ServerMessage
{
    public int Id { get; set; }
    public string? Text { get; set; }
    public string? Title { get; set; }
    public ServerMessageType MessageType { get; set; }
    public bool IsCloseRequested { get; set; }
    public bool IsSkippable { get; set; }
}
