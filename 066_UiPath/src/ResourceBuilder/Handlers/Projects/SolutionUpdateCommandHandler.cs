/*
 * Renames a solution by rewriting the package names of its process artefact resources. The command
 * copies the new and old names out of the update model when it is constructed. The handler loads
 * the context's resources and keeps those that pass the process-artefact check. It then passes
 * each one to PackageNameHelper with the new solution name, the resource's own name and the old
 * solution name. Changes are saved only if at least one helper call reports a change, so a rename
 * that alters nothing writes nothing.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Projects;

internal record SolutionUpdateCommand(ISolutionContext Context, SolutionUpdateModel model)
    : ICommand
{
    public string SolutionName { get; set; } = model.SolutionName;

    public string OldSolutionName { get; set; } = model.OldSolutionName;
}

internal class SolutionUpdateCommandHandler(ILogger<SolutionUpdateCommandHandler> logger)
    : ICommandHandler<SolutionUpdateCommand>
{
    private readonly PackageNameHelper _packageNameHelper = new(logger);

    public async Task HandleAsync(SolutionUpdateCommand command, CancellationToken cancellationToken = default)
    {
        logger.LogInformation(
            "Updating name for solution {solution} from '{oldName}' to '{newName}'",
            command.Context,
            command.OldSolutionName,
            command.SolutionName
        );

        var resources = await command.Context.LoadAsync(cancellationToken);
        var resourceDefinitions = resources.Resources.Where(ResourceDefinitionExtensions.IsProcessArtefact).ToList();

        if (resourceDefinitions.Count == 0)
        {
            logger.LogWarning("No process artefact resources found in solution {solution}", command.Context);
            return;
        }

        var hasChanges = false;
        foreach (var resourceDefinition in resourceDefinitions)
        {
            // The non-short-circuiting |= still calls the helper for every resource after one has
            // reported a change, whereas || would skip the rest.
            hasChanges |= _packageNameHelper.ChangePackageName(
                resourceDefinition,
                command.SolutionName,
                resourceDefinition.Name,
                command.OldSolutionName
            );
        }

        if (hasChanges)
        {
            await command.Context.SaveChangesAsync(cancellationToken);
            logger.LogInformation("The name for solution {solution} was updated", command.Context);
        }
        else
        {
            logger.LogInformation("No changes were made to solution {solution}", command.Context);
        }
    }
}
