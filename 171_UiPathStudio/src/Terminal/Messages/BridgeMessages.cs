using System.Text.Json.Serialization;

namespace UiPath.Studio.Terminal.Messages
{
    // Messages the bridge posts to the terminal page.

    internal sealed class OpenFindMessage : TerminalMessage
    {
    }

    internal sealed class CancelEditableMessage : TerminalMessage
    {
    }

    internal sealed class StartRenameMessage : TerminalMessage
    {
    }

    internal sealed class CloseMenusMessage : TerminalMessage
    {
    }

    internal sealed class ResizeAckMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
        [JsonPropertyName("seq")] public int Seq { get; set; }
        [JsonPropertyName("cols")] public int Cols { get; set; }
        [JsonPropertyName("rows")] public int Rows { get; set; }
    }

    internal sealed class SetThemeMessage : TerminalMessage
    {
        [JsonPropertyName("isDark")] public bool IsDark { get; set; }
    }

    /// <summary>Text the page pastes into the terminal as if typed.</summary>
    internal sealed class PasteMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
        [JsonPropertyName("data")] public string Data { get; set; } = "";
    }

    /// <summary>Output of a terminal's shell; base64 when IsBase64.</summary>
    internal sealed class OutputMessage : TerminalMessage
    {
        [JsonPropertyName("terminalId")] public string TerminalId { get; set; } = "";
        [JsonPropertyName("data")] public string Data { get; set; } = "";
        [JsonPropertyName("isBase64")] public bool IsBase64 { get; set; }
    }

    /// <summary>The whole strip: tabs in order, the active one, the shells, colors and texts.</summary>
    internal sealed class SyncMessage : TerminalMessage
    {
        [JsonPropertyName("activeId")] public string ActiveId { get; set; } = "";
        [JsonPropertyName("terminals")] public List<SyncTerminal> Terminals { get; set; } = new();
        [JsonPropertyName("shells")] public List<SyncShell> Shells { get; set; } = new();
        [JsonPropertyName("selectedShellId")] public string SelectedShellId { get; set; } = "";
        [JsonPropertyName("colors")] public IReadOnlyList<TerminalColorOption> Colors { get; set; } = Array.Empty<TerminalColorOption>();
        [JsonPropertyName("labels")] public TerminalStripLabels Labels { get; set; }
    }

    internal sealed class SyncTerminal
    {
        [JsonPropertyName("id")] public string Id { get; set; } = "";
        [JsonPropertyName("title")] public string Title { get; set; } = "";
        [JsonPropertyName("icon")] public string Icon { get; set; } = "";
        [JsonPropertyName("colorId")] public string ColorId { get; set; } = "";
        [JsonPropertyName("working")] public bool Working { get; set; }
        [JsonPropertyName("attention")] public bool Attention { get; set; }
    }

    internal sealed class SyncShell
    {
        [JsonPropertyName("id")] public string Id { get; set; } = "";
        [JsonPropertyName("name")] public string Name { get; set; } = "";
        [JsonPropertyName("icon")] public string Icon { get; set; } = "";
    }
}
