/*
 * Handles the legacy /send request: it pulls the callback id out of a form-encoded data= body that
 * holds JSON, then writes a small JSON reply echoing that id under "I".
 */
using System.Buffers;
using System.IO.Pipelines;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;

internal static class HubInvocationMessage
{
    private static ReadOnlySpan<byte> DataPrefix => [(byte)'d', (byte)'a', (byte)'t', (byte)'a', (byte)'='];

    public static async Task<byte[]?> ReadCallbackIdAsync(Stream body, ILogger logger)
    {
        var buffer = ArrayPool<byte>.Shared.Rent(256);
        try
        {
            var bytesRead = await body.ReadAsync(buffer);
            // Only the first read is examined, and it must return fewer than 256 bytes and begin
            // with data=; otherwise null is returned. The text after the prefix is URL-decoded, so
            // data=%7B%22I%22%3A%225%22%7D becomes {"I":"5"}.
            if (bytesRead < 256 && buffer.AsSpan().StartsWith(DataPrefix))
            {
                return GetIdFromJson(WebUtility.UrlDecodeToBytes(buffer, DataPrefix.Length, bytesRead - DataPrefix.Length));
            }
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to decode /send payload");
        }
        finally
        {
            ArrayPool<byte>.Shared.Return(buffer);
        }

        return null;
    }

    public static void WriteResponse(PipeWriter writer, byte[] callbackId)
    {
        var span = writer.GetSpan(callbackId.Length + 8);
        const ulong SimpleSuffix = 0x22_00_22_3A_22_49_22_7B; // {"I":"
        // Only the first 6 bytes of this constant are kept, because the id copy and the closing
        // quote overwrite the rest; an id of "5" yields the 9 bytes {"I":"5"}.
        MemoryMarshal.TryWrite(span, SimpleSuffix);

        callbackId.CopyTo(span[6..]);

        // Complete the id member and close the object
        span[callbackId.Length + 6] = (byte)'"';
        span[callbackId.Length + 7] = (byte)'}';

        writer.Advance(callbackId.Length + 8);
    }

    internal static byte[]? GetIdFromJson(byte[] utf8Json)
    {
        ReadOnlySpan<byte> idMemberName = [(byte)'I'];

        var reader = new Utf8JsonReader(utf8Json);
        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.PropertyName && reader.ValueTextEquals(idMemberName))
            {
                if (reader.Read())
                {
                    // The raw bytes of the next token are returned, so a string id comes back
                    // without quotes and still escaped; the first "I" property at any depth wins.
                    return reader.ValueSpan.ToArray();
                }
            }
        }
        return null;
    }
}
