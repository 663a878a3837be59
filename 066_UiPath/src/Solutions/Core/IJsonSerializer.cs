using System.Text.Json;

namespace UiPath.Solutions.Core;

/// <summary>
/// Serialization contract. Instances come from IJsonSerializerFactory, optionally by name.
/// </summary>
public interface IJsonSerializer
{
    /// <summary>
    /// Tells if the serializer is configured (for options that are context dependent -- i.e. ReferanceHandler.Preserve in dot-net serializer) or not
    /// </summary>
    bool ISContextBased { get; }
    string Serialize(object value);
    Task SerializeAsync(Stream stream, object value, CancellationToken cancellationToken = default);
    byte[] SerializeToUtf8Bytes(object value);
    byte[] SerializeToUtf8Bytes<T>(T value);
    T Deserialize<T>(string value);
    object Deserialize(string value, Type type);
}
