/*
 * Text helpers layered on the file storage abstraction. Reads open a stream and decode it to a
 * string, and the try-read variant checks existence first. Writes encode the string as UTF-8 in a
 * memory stream and hand it to the provider. A blank write deletes an existing file, or only logs
 * a warning when there is no file.
 */
using Microsoft.Extensions.Logging;

namespace UiPath.ResourceBuilder.ExternalProviders;

public static class FileStorageProviderExtensions
{
    public static async Task<string> ReadFileToEndAsync(
        this IFileStorageProvider fileStorageProvider,
        string path,
        ILogger logger,
        CancellationToken cancellationToken = default)
    {
        // Disposing the stream at method exit comes after ReadToEndAsync has finished.
        using var resourceStream = await fileStorageProvider.OpenFileAsync(path, cancellationToken);
        StreamReader reader = new(resourceStream);
        return await reader.ReadToEndAsync(cancellationToken);
    }

    /// <summary>
    /// Reads the entire content of a file asynchronously, returning null if the file does not exist.
    /// </summary>
    public static async Task<string?> TryReadFileToEndAsync(
        this IFileStorageProvider fileStorageProvider,
        string path,
        ILogger logger,
        CancellationToken cancellationToken = default)
    {
        // A missing file gives null without opening it; a file removed between the check and the
        // read still reaches OpenFileAsync.
        return await fileStorageProvider.FileExistsAsync(path, cancellationToken)
            ? await fileStorageProvider.ReadFileToEndAsync(path, logger, cancellationToken)
            : null;
    }

    /// <summary>
    /// Writes content to a file, deleting the file if the content is null/empty or whitespace.
    /// </summary>
    public static async Task WriteFileWithEmptyHandlingAsync(
        this IFileStorageProvider fileStorageProvider,
        string path,
        string? contents,
        ILogger logger,
        string? contextInfo = null,
        CancellationToken cancellationToken = default)
    {
        bool deleteFile = false;
        string reason = string.Empty;

        // Delete is chosen only when the contents are null, empty or whitespace and a file already
        // exists at the path.
        if (string.IsNullOrWhiteSpace(contents))
        {
            if (await fileStorageProvider.FileExistsAsync(path, cancellationToken))
            {
                deleteFile = true;
                reason = "content is null or whitespace";
            }
        }

        if (deleteFile)
        {
            // Context text is appended as " for X" only when contextInfo is not empty.
            string contextStr = !string.IsNullOrEmpty(contextInfo) ? $" for {contextInfo}" : "";
            logger?.LogInformation("Deleting file {path}{context} because {reason}", path, contextStr, reason);
            await fileStorageProvider.DeleteFileAsync(path, cancellationToken);
        }
        else if (string.IsNullOrWhiteSpace(contents))
        {
            string contextStr = !string.IsNullOrEmpty(contextInfo) ? $" for {contextInfo}" : "";
            logger?.LogWarning(
                "Not writing file {path}{context} because content is null or whitespace",
                path,
                contextStr);
        }
        else
        {
            // Non-blank contents overwrite through the string overload below.
            await fileStorageProvider.WriteFileAsync(path, contents, cancellationToken);
        }
    }

    public static async Task WriteFileAsync(
        this IFileStorageProvider fileStorageProvider,
        string path,
        string contents,
        CancellationToken cancellationToken)
    {
        // A null argument becomes an empty string, giving a zero-byte write.
        string data = contents ?? string.Empty;
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);

        var fileStream = new MemoryStream(bytes);
        using (fileStream)
        {
            // Resets the position so the provider reads the stream from its first byte.
            fileStream.Position = 0;
            await fileStorageProvider.WriteFileAsync(path, fileStream, cancellationToken);
        }
    }
}
