/*
 * Restores a file artefact by fetching an access token scoped to "AutomationSolutions", wrapping
 * the command in a FileDownloadCommand with that token, and sending it through the service
 * provider's command dispatch. The resulting stream is returned as is. Any failure, whether
 * getting the token or downloading, is logged and rethrown as BadRequestException 1007 with the
 * original exception inside.
 */
using System.IO;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Files;

public class FileArtefactRestoreCommand(string externalUrl, string fileKey, string serviceName) : ICommand<Stream>
{
    public string ExternalUrl { get; set; } = externalUrl;
    public string FileKey { get; set; } = fileKey;
    public string ServiceName { get; set; } = serviceName;
}

public class FileArtefactRestoreCommandHandler(
    IServiceProvider serviceProvider,
    IResourceBuilderAccessProvider accessProvider,
    ILogger<FileArtefactRestoreCommandHandler> logger
) : ICommandHandler<FileArtefactRestoreCommand, Stream>
{
    public async Task<Stream> HandleAsync(FileArtefactRestoreCommand command, CancellationToken cancellationToken = default)
    {
        try
        {
            logger.LogInformation("Downloading file {key} from service {service}", command.FileKey, command.ServiceName);
            // A token is requested on every call, not cached by this handler.
            var accessToken = await accessProvider.GetAccessTokenAsync(["AutomationSolutions"], cancellationToken: cancellationToken);

            // This constructor copies only URL, key and service name, so the download retries with
            // the command defaults of 3 attempts at 0.25 s.
            return await serviceProvider.SendCommandAsync<FileDownloadCommand, Stream>(new FileDownloadCommand(command, accessToken), cancellationToken);
        }
        catch (Exception e)
        {
            logger.LogError(
                e,
                "Error while downloading file {key} from service {service}",
                command.FileKey,
                command.ServiceName
            );
            // Because the catch is for Exception, a cancelled token also surfaces as this
            // BadRequestException, with the cancellation as its inner exception.
            throw new BadRequestException(
                errorCode: "1007",
                message: $"Error while downloading file {command.FileKey} from service {command.ServiceName}",
                innerException: e
            );
        }
    }
}
