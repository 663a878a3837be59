using System.Text.Json.Serialization;

namespace UiPath.Studio.Terminal.Messages
{
    // Messages the terminal page sends to the bridge.

    /// <summary>The page has loaded and can take messages.</summary>
    internal sealed class ReadyMessage : TerminalMessage
    {
    }

    internal sealed class NewTerminalMessage : TerminalMessage
    {
        /// <summary>Empty for the last used shell.</summary>
        [JsonPropertyName("shellId")] public string ShellId { get; set; } = "";
    }

    internal sealed class ActivateMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
    }

    internal sealed class CloseMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
    }

    internal sealed class ClearPtyMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
    }

    /// <summary>A text field of the page (rename, find) took or lost the keyboard focus.</summary>
    internal sealed class EditableFocusMessage : TerminalMessage
    {
        [JsonPropertyName("focused")] public bool Focused { get; set; }
    }

    /// <summary>Typed input, base64-encoded.</summary>
    internal sealed class InputMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
        [JsonPropertyName("data")] public string Data { get; set; } = "";
    }

    /// <summary>The terminal's new size; Seq comes back in the acknowledgement.</summary>
    internal sealed class ResizeMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
        [JsonPropertyName("cols")] public int Cols { get; set; }
        [JsonPropertyName("rows")] public int Rows { get; set; }
        [JsonPropertyName("seq")] public int Seq { get; set; }
    }

    /// <summary>Selected text to put on the clipboard.</summary>
    internal sealed class CopyMessage : TerminalMessage
    {
        [JsonPropertyName("data")] public string Data { get; set; } = "";
    }

    internal sealed class RequestPasteMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
    }

    /// <summary>The tab ids in their new order after a drag.</summary>
    internal sealed class ReorderMessage : TerminalMessage
    {
        [JsonPropertyName("order")] public List<string> Order { get; set; } = new();
    }

    internal sealed class RenameMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
        [JsonPropertyName("title")] public string Title { get; set; } = "";
    }

    internal sealed class SetColorMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
        [JsonPropertyName("colorId")] public string ColorId { get; set; } = "";
    }

    /// <summary>Cwd is the folder the page last saw the shell in, when it knows one.</summary>
    internal sealed class DuplicateMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
        [JsonPropertyName("cwd")] public string Cwd { get; set; } = "";
    }

    /// <summary>The terminal's buffer as text, to be saved by the host.</summary>
    internal sealed class ExportTextMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
        [JsonPropertyName("data")] public string Data { get; set; } = "";
    }

    internal sealed class CloseOthersMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
    }

    internal sealed class CloseRightMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
    }

    internal sealed class CloseLeftMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
    }

    internal sealed class OpenUrlMessage : TerminalMessage
    {
        [JsonPropertyName("url")] public string Url { get; set; } = "";
    }

    /// <summary>A path clicked in the output; relative ones resolve against Cwd.</summary>
    internal sealed class OpenPathMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
        [JsonPropertyName("path")] public string Path { get; set; } = "";
        [JsonPropertyName("cwd")] public string Cwd { get; set; } = "";
    }

    /// <summary>A notification the terminal's program asked for (an OSC notification or the bell).</summary>
    internal sealed class AttentionMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
        [JsonPropertyName("title")] public string Title { get; set; } = "";
        [JsonPropertyName("body")] public string Body { get; set; } = "";
    }
}
