using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class DeleteSolutionResourceCommandHandler(
    IMetadataReader metadataReader,
    IResourceOverwritesService resourceOverwritesService,
    ILogger<DeleteSolutionResourceCommandHandler> logger
) : ICommandHandler<DeleteSolutionResourceCommand>, ICommandHandler<DeleteProjectResourceCommand>
{
    public async Task HandleAsync(DeleteSolutionResourceCommand command, CancellationToken cancellationToken = default)
    {
        await HandleInternalAsync(command, false, cancellationToken);
    }

    /// <summary>
    /// Converted to the solution command with project deletion allowed.
    /// </summary>
    public async Task HandleAsync(DeleteProjectResourceCommand command, CancellationToken cancellationToken = default)
    {
        await HandleInternalAsync(
                                  new DeleteSolutionResourceCommand(command.Context, command.ResourceKey), true, cancellationToken);
    }

    /// <summary>
    /// Deletes the resource and its dependents, their references, hidden resources left
    /// unreferenced and unused files, then their overwrites.
    /// </summary>
    private async Task HandleInternalAsync(DeleteSolutionResourceCommand command, bool allowProjectResourceDelete,
        CancellationToken cancellationToken)
    {
        // load the solution definition
        var solution = await command.Context.LoadAsync(cancellationToken);

        logger.LogInformation("Deleting resource {resourceKey} from solution {solution}", command.ResourceKey, command.Context);

        // retrieve the resource
        var resource = solution.GetResourceOrDefault(command.ResourceKey);
        if (resource == null)
        {
            // A missing key is logged and ignored, so repeated deletes are harmless.
            logger.LogWarning("Resource {resourceKey} not found in solution {solution}", command.ResourceKey, command.Context);
            return;
        }

        // create a definition helper
        var helper = new SolutionDefinitionHelper(metadataReader, logger);

        // verify that the resource can be removed
        await helper.VerifyIfResourceCanBeDeletedAsync(solution, resource, allowProjectResourceDelete, cancellationToken);

        // get other resources that would also be removed if this resource is removed
        var resourcesToDelete = helper.GetResourcesToDelete(solution, resource);

        // remove resources
        var filesToDelete = new HashSet<FileDefinition>();
        // The list may include the requested resource plus those depending on it.
        foreach (var resourceToDelete in resourcesToDelete)
        {
            // remove the resource from the solution
            solution.RemoveResource(resourceToDelete);

            // remove lookups and bindings
            await helper.RemoveReferencesAsync(solution, resourceToDelete, cancellationToken);

            // remove hidden resources that are not referenced anymore
            await helper.RemoveHiddenResourcesWithNoRef(solution, cancellationToken, resource);

            // find any files that can be removed as a result of the resource deletion
            // do not delete the files until the solution is saved
            var fileToDelete = helper.RemoveFileWithNoRef(solution);
            // Files are gathered across iterations and deleted only during the save, so a file is
            // never removed before the solution stops referencing it.
            filesToDelete.UnionWith(fileToDelete);
        }

        // save the solution definition, including the deletion of any files that can be removed
        await command.Context.SaveChangesAsync([.. filesToDelete], cancellationToken);

        // remove the resource from overwrites collection
        await resourceOverwritesService.RemoveOverwriteForResourcesAsync(command.Context, [.. resourcesToDelete.Select(r => r.Key)], cancellationToken);
    }

}
