/*
 * Serializer facade that exposes both throwing and non-throwing deserialization, the latter
 * returning null or false on failure.
 */
namespace UiPath.Solutions.Core.Abstractions;

public interface ISerializerProxy
{
    string Serialize(object value);

    Task SerializeAsync(Stream stream, object value, CancellationToken cancellationToken = default);

    T Deserialize<T>(string value);

    T TryDeserializeObject<T>(string json) where T : class;

    bool TryDeserialize<T>(string value, out T result);
}
