using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Handlers.Files;

/// <summary>
/// File access for resources, whether the files come from an unzipped package or from a remote
/// repository.
/// </summary>
public interface IFileService
{
    /// <summary>
    /// Gets the file stream from given request, which can come from unzip or from remote repository.
    /// </summary>
    Task<Stream> GetFileAsync(FileRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Identifies and returns a set of referenced files that are problematic or unreadable.
    /// </summary>
    /// <param name="referencedFiles">An array of <see cref="FileDefinition"/> objects representing the referenced files to evaluate.</param>
    /// <param name="cancellationToken">A token to monitor for cancellation requests. If the task is canceled, the result will also be canceled.</param>
    /// <returns>A task representing an asynchronous operation. The result is a <see cref="HashSet{String}"/> containing the identifiers of unreadable or problematic referenced files.</returns>
    Task<HashSet<string>> UnreadableFilesAsync(FileDefinition[] referencedFiles, CancellationToken cancellationToken = default);
}
