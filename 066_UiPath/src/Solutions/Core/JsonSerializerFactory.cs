/*
 * Hands out IJsonSerializer instances. There is one default serializer, built from base options or
 * from a source-generated context, plus named variants whose options copy the base and change a
 * few settings. Each constructor builds every name in JsonSerializerNames.AllNames eagerly, and
 * any other name is built on first request and cached. In context mode, each variant needs the
 * factory delegate to wrap the altered options in a new context. Without the delegate,
 * construction itself throws.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.Solutions.Core;

/// <summary>
/// A factory class for creating and managing instances of <see cref="IJsonSerializer"/>.
/// </summary>
public sealed class JsonSerializerFactory : IJsonSerializerFactory
{
    private readonly IJsonSerializer _jsonSerializer;
    private readonly JsonSerializerOptions _baseOptions;
    private readonly Func<JsonSerializerOptions, JsonSerializerContext> _factory;

    /// <summary>
    /// Keyed by the exact name string, so names that differ only by case get separate entries. The
    /// concurrent dictionary lets Get be called from several threads.
    /// </summary>
    private readonly ConcurrentDictionary<string, IJsonSerializer> _namedSerializers = new();

    public JsonSerializerFactory()
    {
        // If AppJsonSerializerOptions.Default was never set, this is null, and the serializer
        // falls back to fresh default options.
        _baseOptions = AppJsonSerializerOptions.Default;
        _jsonSerializer = new OptionsBasedJsonSerializer(_baseOptions);
        InitializePredefinedSerializers();
    }

    public JsonSerializerFactory(JsonSerializerOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        _baseOptions = options;
        _jsonSerializer = new OptionsBasedJsonSerializer(options);
        InitializePredefinedSerializers();
    }

    public JsonSerializerFactory(JsonSerializerContext context,
        Func<JsonSerializerOptions, JsonSerializerContext> factory)
    {
        ArgumentNullException.ThrowIfNull(context);
        _jsonSerializer = new ContextBasedJsonSerializer(context);
        _baseOptions = context.Options;
        _factory = factory;
        InitializePredefinedSerializers();
    }

    public IJsonSerializer Get()
    {
        return _jsonSerializer;
    }

    /// <summary>
    /// Blank names return the default serializer. An unknown name gets the base options unchanged,
    /// apart from the enum converter.
    /// </summary>
    public IJsonSerializer Get(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return _jsonSerializer;
        }

        return _namedSerializers.GetOrAdd(name, CreateNamedSerializer);
    }

    private void InitializePredefinedSerializers()
    {
        foreach (var name in JsonSerializerNames.AllNames)
        {
            _namedSerializers.TryAdd(name, CreateNamedSerializer(name));
        }
    }

    private IJsonSerializer CreateNamedSerializer(string name)
    {
        var options = CreateOptionsForName(name);

        // A context-based serializer can't take new options directly, so the delegate must build a
        // context over them.
        if (_jsonSerializer.ISContextBased)
        {
            var context = _factory?.Invoke(options);
            if (context == null)
            {
                throw new InvalidOperationException("Factory function is not provided.");
            }

            return new ContextBasedJsonSerializer(context);
        }

        return new OptionsBasedJsonSerializer(options);
    }

    private JsonSerializerOptions CreateOptionsForName(string name)
    {
        // Never pass base options to the parameterless constructor to avoid a built-in options mutation issue
        // https://github.com/dotnet/runtime/issues/100616
        var options = _baseOptions != null
            ? new JsonSerializerOptions(_baseOptions) // Copy ctor creates a new mutable instance
            : new JsonSerializerOptions();

        switch (name)
        {
            case JsonSerializerNames.DefaultCaseInsensitive:
                // Discards the copied base options entirely, so this variant starts from library
                // defaults with only case-insensitive matching turned on.
                options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                };
                break;

            case JsonSerializerNames.CaseInsensitive:
                options.PropertyNameCaseInsensitive = true;
                break;

            case JsonSerializerNames.Indented:
                options.WriteIndented = true;
                break;

            case JsonSerializerNames.CamelCase:
                options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
                // Null keeps dictionary keys as written while property names become camelCase.
                options.DictionaryKeyPolicy = null;
                break;

            case JsonSerializerNames.CaseInsensitiveIndented:
                options.PropertyNameCaseInsensitive = true;
                options.WriteIndented = true;
                break;

            case JsonSerializerNames.IndentedIgnoreNull:
                options.WriteIndented = true;
                options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
                break;

            case JsonSerializerNames.PreservePropertyNames:
                options.PropertyNamingPolicy = null;
                break;

            case JsonSerializerNames.CompactCamelCase:
                options.WriteIndented = false;
                options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
                options.DictionaryKeyPolicy = null;
                break;
        }

        // Runs for every variant, so enums serialize as camelCase strings unless the options
        // already contain a JsonStringEnumConverter. Integer input is still accepted when reading.
        EnsureEnumConverter(options);
        return options;
    }

    private static void EnsureEnumConverter(JsonSerializerOptions options)
    {
        if (!options.Converters.OfType<JsonStringEnumConverter>().Any())
        {
            options.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, allowIntegerValues: true));
        }
    }
}
