/*
 * Downloads each file listed in the command and writes it under a ResourceFiles folder in the
 * storage belonging to the solution context. Files are handled one at a time in list order. Each
 * file's content comes back as a stream from a FileArtefactRestoreCommand sent through the service
 * provider, and that stream is handed to the storage provider. The first failure is logged and
 * rethrown, so later files are never attempted while earlier ones stay written. An empty list does
 * nothing.
 */
using Microsoft.Extensions.Logging;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Handlers.Files;

namespace UiPath.ResourceBuilder.Handlers.Resources
{
    /// <summary>
    /// Handler for <see cref="SaveReferenceResourceFilesCommand"/>.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    /// <param name="fileStorageProviderFactory">The file storage provider factory.</param>
    /// <param name="logger">The logger instance.</param>
    public class SaveReferenceResourceFilesCommandHandler(IServiceProvider serviceProvider, IFileStorageProviderFactory fileStorageProviderFactory, ILogger<SaveReferenceResourceFilesCommandHandler> logger) : ICommandHandler<SaveReferenceResourceFilesCommand>
    {
        private IServiceProvider _serviceProvider = serviceProvider;
        private readonly IFileStorageProviderFactory _fileStorageProviderFactory = fileStorageProviderFactory;
        private readonly ILogger<SaveReferenceResourceFilesCommandHandler> _logger = logger;

        /// <inheritdoc/>
        public async Task HandleAsync(SaveReferenceResourceFilesCommand command, CancellationToken cancellationToken = default)
        {
            foreach (var file in command.Files)
            {
                try
                {
                    _logger.LogInformation("Downloading file {name} kind {kind} from service url {serviceUrl}...", file.Name, file.Kind, file.Url);
                    // The `using var` disposes the restored stream when the try block ends, which
                    // is after the write has finished.
                    using var fileContent = await _serviceProvider.SendCommandAsync<FileArtefactRestoreCommand, Stream>(new FileArtefactRestoreCommand(file.Url, file.Name!, file.ServiceName), cancellationToken);
                    // Rewinds the stream so the write starts at the first byte. A stream that
                    // cannot seek throws here, and the catch below wraps that exception.
                    fileContent.Seek(0, SeekOrigin.Begin);

                    _logger.LogInformation("Saving file {name} kind {kind}.", file.Name, file.Kind);
                    // A file named "logo.png" is written to "ResourceFiles/logo.png", with the
                    // separator depending on the platform. A null name makes the path just
                    // "ResourceFiles".
                    var outputPath = Path.Combine("ResourceFiles", file.Name ?? "");
                    // The storage provider is requested again for every file rather than once per
                    // command.
                    var storageProvider = await _fileStorageProviderFactory.GetProviderAsync(command.Context, cancellationToken);
                    await storageProvider.WriteFileAsync(outputPath, fileContent, cancellationToken);

                    _logger.LogInformation("File {name} kind {kind} was saved.", file.Name, file.Kind);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Fail to process file {fileName} of kind {fileKind} for solution {solution}.", file.Name, file.Kind, command.Context);
                    // The original exception is kept as the inner exception, and the loop stops at
                    // this file.
                    throw new InvalidOperationException($"Fail to process file {file.Name} of kind {file.Kind} for solution {command.Context}.", e);
                }
            }
        }
    }
}
