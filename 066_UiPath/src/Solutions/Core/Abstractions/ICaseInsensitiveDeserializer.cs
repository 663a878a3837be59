/*
 * Contract for deserializing JSON into a given type, with case-insensitive matching implied by its
 * name.
 */
namespace UiPath.Solutions.Core.Abstractions;

public interface ICaseInsensitiveDeserializer
{
    T Deserialize<T>(string json);
}
