namespace UiPath.Solutions.Core.Abstractions.Artefacts;

/// <summary>
/// Represents a service that can restore file artefacts.
/// </summary>
public interface IFileArtefactRestore
{
    /// <summary>
    /// Downloads a file from a remote source.
    /// </summary>
    /// <param name="externalUrl">The external URL of the file.</param>
    /// <param name="fileKey">The unique key of the file.</param>
    /// <param name="serviceName">The name of the Orchestrator service used to download the file.</param>
    /// <param name="cancellationToken">The cancellation token to cancel the operation.</param>
    /// <returns>The file as a stream.</returns>
    Task<Stream> DownloadFileAsync(string externalUrl, string fileKey, string serviceName, bool useAccessToken = true, CancellationToken cancellationToken = default);
}
