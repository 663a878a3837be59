/*
 * Prepares and cleans up the local project folder, unpacks a zip stream into it, and reads its
 * project JSON, which may be null.
 */
namespace UiPath.RemoteDebugging.Agent.Services;

public interface ILocalProjectStorageService
{
    string LocalProjectFolder { get; }

    void Setup();

    void Cleanup();

    Task<string?> GetProjectJsonAsync(CancellationToken cancellationToken);

    Task ExtractProjectAsync(Stream zipStream, CancellationToken cancellationToken);
}
