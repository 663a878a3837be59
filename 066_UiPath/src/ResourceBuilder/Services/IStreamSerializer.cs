/*
 * Serializes any value asynchronously and returns a StreamSerializationResult, not raw text.
 */
namespace UiPath.ResourceBuilder.Services;

public interface IStreamSerializer
{
    Task<StreamSerializationResult> SerializeAsync<T>(T data, CancellationToken cancellationToken);
}
