/*
 * Serializes with reflection under one fixed JsonSerializerOptions, which defaults to library
 * defaults when none is given. Null values give null strings or empty byte arrays, and blank
 * strings deserialize to default.
 */
using System.Text.Json;

namespace UiPath.Solutions.Core;

public sealed class OptionsBasedJsonSerializer : IJsonSerializer
{
    private readonly JsonSerializerOptions _options;

    public OptionsBasedJsonSerializer(JsonSerializerOptions options = null)
    {
        _options = options ?? new JsonSerializerOptions();
    }

    public bool ISContextBased => false;

    public string Serialize(object value)
    {
        // Goes through the object overload of System.Text.Json, which uses the runtime type, so
        // members of subclasses are written.
        return value == null ? null : JsonSerializer.Serialize(value, _options);
    }

    [Obsolete("Use IJsonSerializerFactory to get a specific IJsonSerializer with option")]
    public string Serialize(object value, JsonSerializerOptions options)
    {
        return value == null ? null : JsonSerializer.Serialize(value, options ?? _options);
    }

    public Task SerializeAsync(
        Stream stream,
        object value,
        CancellationToken cancellationToken = default)
    {
        // Null still writes JSON null to the stream; otherwise the runtime type is passed
        // explicitly.
        return value == null
            ? JsonSerializer.SerializeAsync(stream, value, _options, cancellationToken)
            : JsonSerializer.SerializeAsync(stream, value, value.GetType(), _options, cancellationToken);
    }

    public byte[] SerializeToUtf8Bytes(object value)
    {
        return value == null ? [] : JsonSerializer.SerializeToUtf8Bytes(value, _options);
    }

    public byte[] SerializeToUtf8Bytes<T>(T value)
    {
        // For value types the null check is never true, so 0 serializes to its JSON text, unlike
        // the context-based version.
        return value == null ? [] : JsonSerializer.SerializeToUtf8Bytes(value, _options);
    }

    public T Deserialize<T>(string value)
    {
        return string.IsNullOrWhiteSpace(value) ? default : JsonSerializer.Deserialize<T>(value, _options);
    }

    public object Deserialize(string value, Type type)
    {
        return string.IsNullOrWhiteSpace(value) ? null : JsonSerializer.Deserialize(value, type, _options);
    }

    [Obsolete("Use IJsonSerializerFactory to get a specific IJsonSerializer with option")]
    public T Deserialize<T>(string value, JsonSerializerOptions options)
    {
        // Options passed here override the stored ones for this call only, and null falls back to
        // the stored ones.
        return string.IsNullOrWhiteSpace(value) ? default : JsonSerializer.Deserialize<T>(value, options ?? _options);
    }
}
