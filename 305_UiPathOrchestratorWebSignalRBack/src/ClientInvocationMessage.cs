/*
 * Writes the JSON frames the legacy long-polling client reads, directly into a response
 * PipeWriter. Each frame carries the cursor as a string under "C". Keep-alive and connect frames
 * have an empty "M" array, and connect also adds "S":1. A notification frame instead holds one
 * entry naming the hub, the method and its arguments. Empty frames are assembled from fixed byte
 * blocks, while method frames go through Utf8JsonWriter.
 */
using System.Buffers;
using System.Buffers.Text;
using System.IO.Pipelines;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;

namespace UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;

internal static partial class ClientInvocationMessage
{
    #region Messages

    private static readonly JsonEncodedText CursorProperty = JsonEncodedText.Encode("C");
    private static readonly JsonEncodedText MessageOrMethodProperty = JsonEncodedText.Encode("M");
    private static readonly JsonEncodedText HubProperty = JsonEncodedText.Encode("H");
    private static readonly JsonEncodedText ArgumentsProperty = JsonEncodedText.Encode("A");
    private static readonly JsonEncodedText HubName = JsonEncodedText.Encode("SignalrEventHub");
    private static readonly byte[] MessageArgument = Encoding.UTF8.GetBytes(
        """{"id":"00000000-0000-0000-0000-000000000000","type":"RetrieveConfiguration"}""");

    #endregion

    public static void WriteConnect(PipeWriter writer, long messageId)
    {
        WriteEmptyMessage(writer, messageId, isConnect: true);
    }

    /// <summary>
    /// Writes the message to PipeWriter
    /// </summary>
    /// <param name="writer">PipeWriter that will be written to</param>
    /// <param name="messageId">Cursor ID for this message</param>
    /// <param name="method">If not null, write the method message, otherwise write the keep-alive message</param>
    public static void Write(PipeWriter writer, long messageId, string? method)
    {
        // A null method means nothing new arrived, so a keep-alive frame is written with the given
        // cursor and no messages.
        if (method is null)
        {
            WriteEmptyMessage(writer, messageId, isConnect: false);
            return;
        }

        using var jsonWriter = new Utf8JsonWriter(writer);

        jsonWriter.WriteStartObject();
        WriteMessageId(jsonWriter, messageId);
        jsonWriter.WriteStartArray(MessageOrMethodProperty);
        if (method is not null)
        {
            jsonWriter.WriteStartObject();

            jsonWriter.WriteString(HubProperty, HubName);
            jsonWriter.WriteString(MessageOrMethodProperty, method);
            jsonWriter.WriteStartArray(ArgumentsProperty);
            WriteMessageArgument(jsonWriter);
            jsonWriter.WriteEndArray();

            jsonWriter.WriteEndObject();
        }

        jsonWriter.WriteEndArray();
        jsonWriter.WriteEndObject();

        // Flush commits the buffered JSON into the PipeWriter; it does not flush the pipe itself.
        jsonWriter.Flush();
    }

    private static void WriteEmptyMessage(PipeWriter writer, long messageId, bool isConnect)
    {
        // 64 bytes covers the longest frame: 6 prefix bytes, at most 20 characters for a long, 8
        // bytes for the quote and empty array, and 7 for the connect suffix.
        var span = writer.GetSpan(64);
        const ulong SimpleSuffix = 0x22_3A_22_43_22_7B;  // {"C":"
        const ulong InitSuffix = 0x5D_5B_3A_22_4D_22_2C_22;  // ","M":[]
        // Writing a ulong stores all 8 bytes, but the offset advances only past the 6-byte prefix,
        // so the cursor digits and the next block overwrite the rest.
        MemoryMarshal.TryWrite(span, SimpleSuffix);

        // The cursor follows the 6-byte '{"C":"' prefix
        int offset;
        Utf8Formatter.TryFormat(messageId, span[6..], out offset);
        offset += 6;

        // Close the cursor string and write an empty message array
        MemoryMarshal.TryWrite(span[offset..], InitSuffix);
        offset += 8;

        if (isConnect)
        {
            const ulong ConnectSuffixPart1 = 0x00_7D_31_3A_22_53_22_2C;  // ,"S":1}
            // Eight bytes are written but the offset advances by 7, which leaves the constant's
            // last byte outside the frame.
            MemoryMarshal.TryWrite(span[offset..], ConnectSuffixPart1);
            offset += 7;
        }
        else
        {
            // '}' closes the object.
            span[offset] = 0x7D;
            offset++;
        }

        writer.Advance(offset);
    }

    /// <summary>
    /// Writes the cursor as a string member.
    /// </summary>
    private static void WriteMessageId(Utf8JsonWriter writer, long messageId)
    {
        // 19 bytes hold any non-negative long, since 9223372036854775807 has 19 digits.
        Span<byte> cursor = stackalloc byte[19];
        Utf8Formatter.TryFormat(messageId, cursor, out var cursorLength);

        writer.WriteString(CursorProperty, cursor[..cursorLength]);
    }
}
