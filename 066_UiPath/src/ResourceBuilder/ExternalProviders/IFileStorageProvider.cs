/*
 * Storage contract for checking, listing, opening, writing and deleting files by path. The listing
 * overload without a path is a default method that forwards with a null path.
 */
namespace UiPath.ResourceBuilder.ExternalProviders;

public interface IFileStorageProvider
{
    public Task<bool> FileExistsAsync(string path, CancellationToken cancellationToken);
    /// <summary>
    /// Forwards with a null path, leaving its meaning to the two-argument overload's
    /// implementation.
    /// </summary>
    public Task<string[]> GetFilesAsync(string searchPattern, CancellationToken cancellationToken)
        => GetFilesAsync(null, searchPattern, cancellationToken);
    public Task<Stream> OpenFileAsync(string path, CancellationToken cancellationToken);
    public Task WriteFileAsync(string path, Stream content, CancellationToken cancellationToken);
    public Task DeleteFileAsync(string path, CancellationToken cancellationToken);
    public Task<string[]> GetFilesAsync(string? path, string searchPattern, CancellationToken cancellationToken);
}
