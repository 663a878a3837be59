/*
 * Carries a file download request, including an optional access token and retry settings, and
 * turns it into a FileRequest for IFileService, whose stream is returned unchanged. Because the
 * command extends FileArtefactRestoreCommand, the internal constructors can lift a restore command
 * into a download command once a token is known.
 */
using System.IO;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Files;

public class FileDownloadCommand(string externalUrl, string fileKey, string serviceName, string? accessToken = null, int retryDownloadCount = 3, TimeSpan? retryDownloadInterval = default)
    : FileArtefactRestoreCommand(externalUrl, fileKey, serviceName)
{
    public string? AccessToken { get; set; } = accessToken;
    public bool HasAccessToken => !string.IsNullOrEmpty(this.AccessToken);

    public int RetryDownloadCount { get; init; } = retryDownloadCount;
    /// <summary>
    /// When no interval is given this defaults to 0.25 s; the handler always passes it on, so
    /// FileRequest's own 2-second default does not apply on this path.
    /// </summary>
    public TimeSpan RetryDownloadInterval { get; init; } = retryDownloadInterval ?? TimeSpan.FromSeconds(0.25);
    /// <summary>
    /// Copies only URL, key and service name, so retries fall back to 3 attempts at 0.25 s.
    /// </summary>
    internal FileDownloadCommand(FileArtefactRestoreCommand command, string? accessToken = null) : this(command.ExternalUrl, command.FileKey, command.ServiceName, accessToken)
    {
    }

    /// <summary>
    /// Keeps the source command's retry count and interval but replaces its token with the one
    /// given, which may be null.
    /// </summary>
    internal FileDownloadCommand(FileDownloadCommand command, string? accessToken = null) : this(command.ExternalUrl, command.FileKey, command.ServiceName, accessToken, command.RetryDownloadCount, command.RetryDownloadInterval)
    {
    }
}

public class FileDownloadCommandHandler(
    IFileService fileService,
    ILogger<FileDownloadCommandHandler> logger) : ICommandHandler<FileDownloadCommand, Stream>
{
    public async Task<Stream> HandleAsync(FileDownloadCommand command, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(command);

        logger.LogInformation(
            "Downloading file with key {FileKey} from service {ServiceName}",
            command.FileKey,
            command.ServiceName);

        return await fileService.GetFileAsync(new FileRequest
        {
            FileKey = command.FileKey,
            ServiceName = command.ServiceName,
            ExternalUrl = command.ExternalUrl,
            AccessToken = command.AccessToken,
            RetryDownloadCount = command.RetryDownloadCount,
            RetryDownloadInterval = command.RetryDownloadInterval
        }, cancellationToken);
    }
}
