/*
 * Makes any System.Text.Json serialization or deserialization of a marked class or struct fail at
 * run time. The attribute registers a converter factory that accepts every type. The factory
 * builds a converter closed over the requested type, whose Read and Write both throw
 * NotSupportedException naming that type and directing callers to Newtonsoft.Json.
 */
namespace System.Activities.ViewModels.Attributes;

/// <summary>
/// Apply this attribute on types that MUST NOT be deserialized with System.Text.Json
/// in order to detect such situations via runtime errors.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public sealed class SystemTextJsonForbiddenAttribute : System.Text.Json.Serialization.JsonConverterAttribute
{
    public SystemTextJsonForbiddenAttribute()
        : base(typeof(SystemTextJsonForbiddenConverterFactory))
    {
    }
}

internal sealed class SystemTextJsonForbiddenConverterFactory : System.Text.Json.Serialization.JsonConverterFactory
{
    /// <summary>
    /// Returning true for every type lets the factory serve whichever type carries the attribute.
    /// </summary>
    public override bool CanConvert(Type typeToConvert)
        => true;

    public override System.Text.Json.Serialization.JsonConverter CreateConverter(Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
        => (System.Text.Json.Serialization.JsonConverter)Activator.CreateInstance(typeof(SystemTextJsonForbiddenConverter<>).MakeGenericType(typeToConvert));

    private sealed class SystemTextJsonForbiddenConverter<T> : System.Text.Json.Serialization.JsonConverter<T>
    {
        /// <summary>
        /// The converter throws on reading and writing alike, so neither direction can silently
        /// succeed.
        /// </summary>
        public override T Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
            => throw new NotSupportedException($"{typeof(T).FullName} must NOT be deserialized with System.Text.Json. Use Newtonsoft.Json instead.");

        public override void Write(System.Text.Json.Utf8JsonWriter writer, T value, System.Text.Json.JsonSerializerOptions options)
            => throw new NotSupportedException($"{typeof(T).FullName} must NOT be serialized with System.Text.Json. Use Newtonsoft.Json instead.");
    }
}
