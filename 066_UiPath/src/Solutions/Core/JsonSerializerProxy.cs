/*
 * Forwards serialization calls to the factory's default serializer. It also adds Try-style
 * deserialization that logs failures at debug level and returns null or false instead of throwing.
 * Both serializers are fetched once, when the instance is created.
 */
using Microsoft.Extensions.Logging;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.Solutions.Core;

public class JsonSerializerProxy(
    ILogger<JsonSerializerProxy> logger,
    IJsonSerializerFactory jsonSerializerFactory)
    : ISerializerProxy
{
    public string Serialize(object value)
    {
        return _jsonSerializer.Serialize(value);
    }

    public Task SerializeAsync(
        Stream stream,
        object value,
        CancellationToken cancellationToken = default)
    {
        return _jsonSerializer.SerializeAsync(stream, value, cancellationToken);
    }

    public byte[] SerializeToUtf8Bytes(object value)
    {
        return _jsonSerializer.SerializeToUtf8Bytes(value);
    }

    public byte[] SerializeToUtf8Bytes<T>(T value)
    {
        return _jsonSerializer.SerializeToUtf8Bytes(value);
    }

    public T Deserialize<T>(string value)
    {
        return _jsonSerializer.Deserialize<T>(value);
    }

    public T TryDeserializeObject<T>(string json) where T : class
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }

        try
        {
            // In context mode the default serializer is used, so property-name matching follows
            // the context's own options. Otherwise the CaseInsensitive variant matches names
            // regardless of case.
            return _jsonSerializer.ISContextBased
                ? _jsonSerializer.Deserialize<T>(json) // source gen ctx
                : _caseInsensitiveSerializer.Deserialize<T>(json); // reflection options based.
        }
        catch (Exception exception)
        {
            logger.LogDebug(exception, "Deserialization failed with exception. ");
            return null;
        }
    }

    /// <summary>
    /// Blank input returns false without logging. Parse errors are logged and also return false,
    /// with result set to default.
    /// </summary>
    public bool TryDeserialize<T>(string value, out T result)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            result = default;
            return false;
        }

        try
        {
            result = _jsonSerializer.Deserialize<T>(value);
            return true;
        }
        catch (Exception exception)
        {
            logger.LogDebug(exception, "Deserialization failed with exception.");
            result = default;
            return false;
        }
    }

    /// <summary>
    /// Both fields are initialized from the primary constructor parameter when the object is
    /// created, regardless of where they appear in the class.
    /// </summary>
    private readonly IJsonSerializer _jsonSerializer = jsonSerializerFactory.Get();
    private readonly IJsonSerializer _caseInsensitiveSerializer = jsonSerializerFactory.Get("CaseInsensitive");
}
