/*
 * Writes payloads as UTF-8 JSON without a byte order mark, with enums as strings and null
 * properties omitted, and labels HTTP content as application/json; charset=utf-8.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.Orchestrator.Webhooks.Serialization;

public sealed class JsonPayloadSerializer : IPayloadSerializer
{
    /// <summary>
    /// No BOM, so the body starts directly with JSON. Invalid bytes throw instead of being replaced
    /// silently.
    /// </summary>
    private static readonly UTF8Encoding Utf8NoBom = new UTF8Encoding(false, throwOnInvalidBytes: true);

    private readonly JsonSerializer _serializer;
    private readonly MediaTypeHeaderValue _contentType;

    public JsonPayloadSerializer()
    {
        _contentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
        _serializer = JsonSerializer.CreateDefault(new JsonSerializerSettings {
            Converters = { new StringEnumConverter() },
            NullValueHandling = NullValueHandling.Ignore,
            MaxDepth = 10,
        });
    }

    public void Serialize(Stream stream, object payload)
    {
        // leaveOpen keeps the caller's stream usable after the writers are disposed, so callers
        // such as TrySerialize can still read it with ToArray.
        using (var streamWriter = new StreamWriter(stream, Utf8NoBom, bufferSize: 1024, leaveOpen: true))
        using (var jsonTextWriter = new JsonTextWriter(streamWriter))
        {
            _serializer.Serialize(jsonTextWriter, payload);
            // Pushes all buffered JSON into the target stream. A bounded stream's size limit may
            // therefore surface here rather than during Serialize.
            jsonTextWriter.Flush();
        }
    }

    public void SetContentType(HttpContent content)
    {
        // The same MediaTypeHeaderValue instance is assigned to every content object this
        // serializer labels.
        content.Headers.ContentType = _contentType;
    }
}
