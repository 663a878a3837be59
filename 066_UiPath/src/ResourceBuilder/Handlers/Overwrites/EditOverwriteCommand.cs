/*
 * Edits a single resource overwrite and returns its data. The handler logs the request, then sends
 * an EditOverwritesCommand that wraps the one overwrite in a list, so the list-based command does
 * the edit. Only after that send completes does it load the solution's resources, look up the
 * resource by its key, and ask the overwrites service to build the returned data from that
 * resource and the submitted overwrite.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Overwrites;


public record EditOverwriteCommand(ISolutionContext Context, ResourceOverwriteModel ResourceOverwrite)
    : ICommand<ResourceOverwriteData>;

public class EditOverwriteCommandHandler(
    IResourceOverwritesService resourceOverwritesService,
    IServiceProvider serviceProvider,
    ILogger<EditOverwriteCommandHandler> logger
) : ICommandHandler<EditOverwriteCommand, ResourceOverwriteData>
{
    public async Task<ResourceOverwriteData> HandleAsync(
        EditOverwriteCommand command,
        CancellationToken cancellationToken = default
    )
    {
        logger.LogInformation(
            "Edit resource {ResourceKey} overwrite for solution {Solution}",
            command.ResourceOverwrite.SolutionResourceKey,
            command.Context
        );

        await serviceProvider.SendCommandAsync(
            new EditOverwritesCommand(command.Context, [command.ResourceOverwrite]),
            cancellationToken
        );

        // This load comes after the edit command is awaited, so the resource lookup runs only once
        // the edit has finished.
        var solutionResources = await command.Context.LoadAsync(cancellationToken);
        var resource = solutionResources.GetResource(command.ResourceOverwrite.SolutionResourceKey);

        var overwrite = await resourceOverwritesService.GetOverwriteData(
            command.Context,
            resource,
            command.ResourceOverwrite.Overwrite,
            cancellationToken
        );

        return overwrite;
    }
}
