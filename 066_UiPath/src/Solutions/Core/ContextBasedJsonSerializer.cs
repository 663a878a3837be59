/*
 * Serializes and deserializes through a source-generated JsonSerializerContext instead of
 * reflection, so it handles only types that the context declares. Each public method first checks
 * the runtime type or the generic type against the context. If the type is missing, it throws
 * InvalidOperationException naming the JsonSerializable attribute to add. Null or blank input
 * short-circuits: serialization returns null or an empty array, and deserialization returns
 * default. The overloads that take options ignore them, because the context fixes the options.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UiPath.Solutions.Core;

public sealed class ContextBasedJsonSerializer : IJsonSerializer
{
    private readonly JsonSerializerContext _context;

    public bool ISContextBased => true;

    public ContextBasedJsonSerializer(JsonSerializerContext context)
    {
        ArgumentNullException.ThrowIfNull(context);
        _context = context;
    }

    /// <summary>
    /// Uses the runtime type, not the declared type, so a subclass needs its own entry in the
    /// context even when its base type is registered.
    /// </summary>
    public string Serialize(object value)
    {
        if (value == null)
        {
            return null;
        }

        var type = value.GetType();
        ValidateTypeIsKnown(type);

        return JsonSerializer.Serialize(value, type, _context);
    }

    [Obsolete("Use IJsonSerializerFactory to get a specific IJsonSerializer with option")]
    public string Serialize(object value, JsonSerializerOptions options)
    {
        return Serialize(value);
    }

    public Task SerializeAsync(Stream stream, object value, CancellationToken cancellationToken = default)
    {
        if (value == null)
        {
            // Null still writes the JSON literal null to the stream. Serialize, by contrast,
            // returns null without producing any JSON.
            return JsonSerializer.SerializeAsync(stream, (object)null, _context.Options, cancellationToken);
        }

        var type = value.GetType();
        ValidateTypeIsKnown(type);

        return JsonSerializer.SerializeAsync(stream, value, type, _context, cancellationToken);
    }

    public byte[] SerializeToUtf8Bytes(object value)
    {
        if (value == null)
        {
            return [];
        }

        var type = value.GetType();
        ValidateTypeIsKnown(type);

        return JsonSerializer.SerializeToUtf8Bytes(value, type, _context);
    }

    public byte[] SerializeToUtf8Bytes<T>(T value)
    {
        // Comparing with default means value types at their default, such as 0 or false, also
        // produce an empty array instead of their JSON.
        if (EqualityComparer<T>.Default.Equals(value, default))
        {
            return [];
        }

        // Checks typeof(T), so the declared type must be registered, not the runtime type.
        ValidateTypeIsKnown(typeof(T));

        return JsonSerializer.SerializeToUtf8Bytes(value, typeof(T), _context);
    }

    public T Deserialize<T>(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return default;
        }

        ValidateTypeIsKnown(typeof(T));

        return DeserializeWithContext<T>(value, _context);
    }

    public object Deserialize(string value, Type type)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        ValidateTypeIsKnown(type);

        return DeserializeWithContext(value, type, _context);
    }

    [Obsolete("Use IJsonSerializerFactory to get a specific IJsonSerializer with option")]
    public T Deserialize<T>(string value, JsonSerializerOptions options)
    {
        return Deserialize<T>(value);
    }

    /// <summary>
    /// Repeats the blank check so the helper holds on its own. Type info that exists for T but is
    /// not a JsonTypeInfo&lt;T&gt; falls through to the exception.
    /// </summary>
    private static T DeserializeWithContext<T>(string json, JsonSerializerContext context)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return default;
        }

        if (context.GetTypeInfo(typeof(T)) is JsonTypeInfo<T> typeInfo)
        {
            return JsonSerializer.Deserialize(json, typeInfo);
        }

        throw new InvalidOperationException(
            $"Failed to get JsonTypeInfo<{GetPrettyTypeName(typeof(T))}> from context.");
    }

    private static object DeserializeWithContext(string json, Type type, JsonSerializerContext context)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }

        if (context.GetTypeInfo(type) is { } typeInfo)
        {
            return JsonSerializer.Deserialize(json, typeInfo);
        }

        throw new InvalidOperationException(
            $"Failed to get JsonTypeInfo for {GetPrettyTypeName(type)} from context.");
    }

    private void ValidateTypeIsKnown(Type type)
    {
        if (_context.GetTypeInfo(type) == null)
        {
            throw new InvalidOperationException(
                $"Type '{type.FullName}' is not supported by the JsonSerializerContext. " +
                $"Add [JsonSerializable(typeof({GetPrettyTypeName(type)}))] to your JsonSerializerContext.");
        }
    }

    /// <summary>
    /// Turns generic CLR names into C# syntax. For example, Dictionary`2 with string and int
    /// arguments becomes Dictionary&lt;String, Int32&gt;, and nested generic arguments are handled
    /// by recursion.
    /// </summary>
    private static string GetPrettyTypeName(Type type)
    {
        if (!type.IsGenericType)
        {
            return type.Name;
        }

        var baseName = type.Name[..type.Name.IndexOf('`')];
        var args = type.GetGenericArguments();
        var argNames = string.Join(", ", args.Select(GetPrettyTypeName));
        return $"{baseName}<{argNames}>";
    }
}
