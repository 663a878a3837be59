/*
 * Deletes the visible resources that belong to one project in a solution. The handler loads the
 * context's resources and keeps those whose project key matches. If none match, it logs a warning,
 * treats the project as already deleted and stops. Otherwise it narrows the list through the
 * resource service's visibility filter and sends one DeleteProjectResourceCommand for each
 * remaining resource.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Resources;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Projects;

public record ProjectResourcesDeleteCommand(ISolutionContext Context, Guid ProjectKey) : ICommand;

public class ProjectResourcesDeleteCommandHandler(
    IServiceProvider serviceProvider,
    IResourceService resourceService,
    ILogger<ProjectResourcesDeleteCommandHandler> logger
) : ICommandHandler<ProjectResourcesDeleteCommand>
{
    public async Task HandleAsync(
        ProjectResourcesDeleteCommand command,
        CancellationToken cancellationToken
    )
    {
        var solutionResources = await command.Context.LoadAsync(cancellationToken);
        var projectResources = solutionResources
            .Resources.Where(x => x.ProjectKey == command.ProjectKey)
            .ToList();
        if (!projectResources.Any())
        {
            logger.LogWarning(
                "No artefact resources found for project {projectKey}. Project was already deleted.",
                command.ProjectKey
            );
            return;
        }

        // Filtrăm resursele vizibile
        var visibleResources = await resourceService.FilterVisibleAsync(
            projectResources,
            cancellationToken
        );

        // Deletes are sent one at a time, each awaited before the next, so if one throws, the
        // remaining resources are never sent.
        foreach (var resource in visibleResources)
        {
            await serviceProvider.SendCommandAsync(
                new DeleteProjectResourceCommand(command.Context, resource.Key),
                cancellationToken
            );
        }
    }
}
