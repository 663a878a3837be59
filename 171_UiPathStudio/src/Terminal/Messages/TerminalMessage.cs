using System.Text.Json;
using System.Text.Json.Serialization;

namespace UiPath.Studio.Terminal.Messages
{
    /// <summary>
    /// A message between the bridge and the terminal page. On the wire it is a JSON object whose
    /// <c>type</c> is the class name without "Message", camel-cased (<c>newTerminal</c>,
    /// <c>resizeAck</c>, <c>setTheme</c>...); the other fields carry camel-case names.
    /// </summary>
    internal abstract class TerminalMessage
    {
        /// <summary>The messages the page sends, by their wire type.</summary>
        private static readonly Dictionary<string, Type> TypesByName = new[]
        {
            typeof(ReadyMessage), typeof(NewTerminalMessage), typeof(ActivateMessage), typeof(CloseMessage),
            typeof(ClearPtyMessage), typeof(EditableFocusMessage), typeof(InputMessage), typeof(ResizeMessage),
            typeof(CopyMessage), typeof(RequestPasteMessage), typeof(ReorderMessage), typeof(RenameMessage),
            typeof(SetColorMessage), typeof(DuplicateMessage), typeof(ExportTextMessage), typeof(CloseOthersMessage),
            typeof(CloseRightMessage), typeof(CloseLeftMessage), typeof(OpenUrlMessage), typeof(OpenPathMessage),
            typeof(AttentionMessage),
        }.ToDictionary(NameOf, StringComparer.Ordinal);

        [JsonPropertyName("type")]
        public string Type => NameOf(GetType());

        /// <summary>
        /// Reads a message from the page; an unknown or missing type gives null, and malformed JSON
        /// throws.
        /// </summary>
        public static TerminalMessage Parse(string json)
        {
            using var document = JsonDocument.Parse(json);
            if (document.RootElement.ValueKind != JsonValueKind.Object
                || !document.RootElement.TryGetProperty("type", out var type)
                || type.ValueKind != JsonValueKind.String
                || !TypesByName.TryGetValue(type.GetString(), out var messageType))
                return null;

            return (TerminalMessage)document.RootElement.Deserialize(messageType);
        }

        private static string NameOf(Type type)
        {
            var name = type.Name.EndsWith("Message", StringComparison.Ordinal)
                ? type.Name.Substring(0, type.Name.Length - "Message".Length)
                : type.Name;
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
