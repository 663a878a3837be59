/*
 * Returns the stored file attached to one solution resource as an in-memory stream. The handler
 * loads the solution and finds the resource and its file record. It then asks the metadata reader
 * whether that resource's version saves files at design time, and stops with BadRequest 2016 if
 * not. Next it picks a storage provider for the solution context and checks the file exists,
 * throwing NotFound 1009 if it does not. Finally it copies the file into a rewound MemoryStream,
 * which the caller then owns.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions.Mediator;
using System.IO;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Localization;

namespace UiPath.ResourceBuilder.Handlers.Files;

public class DownloadFileResult(string fileName, MemoryStream content)
{
    public string FileName { get; } = fileName;
    public MemoryStream Content { get; } = content;
}

public record DownloadResourceFileCommand(ISolutionContext Context, string ResourceKey) : ICommand<DownloadFileResult>;

public class DownloadResourceFileCommandHandler(
    IMetadataReader metadataReader,
    IFileStorageProviderFactory fileStorageProviderFactory,
    ILogger<DownloadResourceFileCommand> logger) : ICommandHandler<DownloadResourceFileCommand, DownloadFileResult>
{
    public async Task<DownloadFileResult> HandleAsync(DownloadResourceFileCommand command, CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Download resource file for resource {resourceKey} from solution {solution}", command.ResourceKey, command.Context);
        var solution = await command.Context.LoadAsync(cancellationToken);

        // Get resource and its file name
        var resource = solution.GetResource(command.ResourceKey);
        var resourceFile = solution.GetResourceFile(resource);

        // Check if metadata allows saving file at design time
        var versionResponse = await metadataReader.GetVersionAsync(resource.ToResourceIdentifier(), cancellationToken);
        // Comparing with `!= true` treats a null version response the same as false, so missing
        // metadata is also rejected with error 2016.
        if (versionResponse?.SaveFileAtDesignTime != true)
        {
            logger.LogError("Resource metadata doesn't require to save file for resource {resourceKey} from solution {solution}", command.ResourceKey, command.Context);
            throw new BadRequestException(
                errorCode: "2016",
                message: LocalizableMessage.CreateString("ResourceMetadataDoesntRequireToSaveFile"));
        }

        var typeFolder = "ResourceFiles";
        // Files live under a fixed relative folder, so a file named "a.pdf" is looked up as
        // "ResourceFiles/a.pdf", using the platform's path separator.
        var filePath = Path.Combine(typeFolder, resourceFile!.Name);

        var fileStorageProvider = await fileStorageProviderFactory.GetProviderAsync(command.Context, cancellationToken);

        if (!await fileStorageProvider.FileExistsAsync(filePath, cancellationToken))
        {
            logger.LogError("File {file} not saved for resource {resourceKey} from solution {solution}", filePath, command.ResourceKey, command.Context);
            throw new NotFoundException(
                errorCode: "1009",
                message: LocalizableMessage.CreateString("FileWasNotSaved")
                );
        }

        try
        {
            logger.LogInformation("Downloading file {fileName} for resource {resourceKey} from solution {solution}.", resourceFile.Name, command.ResourceKey, command.Context);
            // The whole file is buffered here so the provider's stream can be disposed before
            // returning, and the caller is left holding a stream that stays open.
            var memoryStream = new MemoryStream();
            using (var fileStream = await fileStorageProvider.OpenFileAsync(filePath, cancellationToken))
            {
                await fileStream.CopyToAsync(memoryStream, cancellationToken);
            }
            // The copy leaves the position at the end, so rewinding is needed or the caller would
            // read zero bytes.
            memoryStream.Position = 0;

            logger.LogInformation("File {fileName} was successfully downloaded.", resourceFile.Name);
            return new(resourceFile.Name, memoryStream);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Downloading file failed for resource {resourceKey} from solution {solution}", command.ResourceKey, command.Context);
            // A bare `throw` keeps the original exception and stack trace; only failures while
            // opening or copying are logged here, since the earlier checks sit outside the try.
            throw;
        }
    }
}
