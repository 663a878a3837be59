/*
 * Builds the JSON body of a negotiate response directly into a caller-supplied byte buffer, using
 * a UTF-8 writer and pre-encoded property names. Only the connection id, the token and the
 * protocol version vary per call. Every timeout, the long-poll delay, the WebSockets flag and the
 * URL are fixed constants.
 */
using System;
using System.Buffers;
using System.Text.Json;

namespace UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility
{
    internal static class NegotiateMessage
    {
        /// <summary>
        /// Names are escaped and encoded once, when the type initializes, so each Write call copies
        /// ready-made bytes instead of re-encoding them.
        /// </summary>
        private static readonly JsonEncodedText ConnectionIdProperty = JsonEncodedText.Encode("ConnectionId");
        private static readonly JsonEncodedText ConnectionTimeoutProperty = JsonEncodedText.Encode("ConnectionTimeout");
        private static readonly JsonEncodedText ConnectionTokenProperty = JsonEncodedText.Encode("ConnectionToken");
        private static readonly JsonEncodedText DisconnectTimeoutProperty = JsonEncodedText.Encode("DisconnectTimeout");
        private static readonly JsonEncodedText KeepAliveTimeoutProperty = JsonEncodedText.Encode("KeepAliveTimeout");
        private static readonly JsonEncodedText LongPollDelayProperty = JsonEncodedText.Encode("LongPollDelay");
        private static readonly JsonEncodedText ProtocolVersionProperty = JsonEncodedText.Encode("ProtocolVersion");
        private static readonly JsonEncodedText TransportConnectTimeoutProperty = JsonEncodedText.Encode("TransportConnectTimeout");
        private static readonly JsonEncodedText TryWebSocketsProperty = JsonEncodedText.Encode("TryWebSockets");
        private static readonly JsonEncodedText UrlProperty = JsonEncodedText.Encode("Url");
        private static readonly JsonEncodedText UrlValue = JsonEncodedText.Encode("/signalr/hubs/signalr");

        /// <summary>
        /// Properties come out in the order written here, one object per call.
        /// </summary>
        public static void Write(IBufferWriter<byte> bufferWriter, Guid connectionId, byte[] connectionToken, Version protocolVersion)
        {
            using var writer = new Utf8JsonWriter(bufferWriter);

            writer.WriteStartObject();
            // Utf8JsonWriter writes a Guid in its hyphenated "D" form.
            writer.WriteString(ConnectionIdProperty, connectionId);
            writer.WriteNumber(ConnectionTimeoutProperty, 110);
            // The token bytes become a Base64 string, so any array, even an empty one, yields a
            // valid JSON string.
            writer.WriteBase64String(ConnectionTokenProperty, connectionToken);
            writer.WriteNumber(DisconnectTimeoutProperty, 30);
            writer.WriteNumber(KeepAliveTimeoutProperty, 20);
            writer.WriteNumber(LongPollDelayProperty, 0);
            // Version.ToString keeps only the components that were set, so a Version built from 1
            // and 5 is written as "1.5".
            writer.WriteString(ProtocolVersionProperty, protocolVersion.ToString());
            writer.WriteNumber(TransportConnectTimeoutProperty, 5);
            writer.WriteBoolean(TryWebSocketsProperty, false);
            writer.WriteString(UrlProperty, UrlValue);
            writer.WriteEndObject();

            // Flush commits the buffered JSON into bufferWriter before the writer is disposed at
            // the end of the method.
            writer.Flush();
        }
    }
}
