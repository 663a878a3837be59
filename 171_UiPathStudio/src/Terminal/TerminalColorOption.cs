using System.Text.Json.Serialization;

namespace UiPath.Studio.Terminal
{
    /// <summary>
    /// A named color preset.
    /// </summary>
    public sealed record TerminalColorOption(
        [property: JsonPropertyName("id")] string Id,
        [property: JsonPropertyName("name")] string Name,
        [property: JsonPropertyName("value")] string Value);
}
