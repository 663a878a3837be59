/*
 * Adds resource definitions to a solution. It loads the solution once, fetches metadata for all
 * definitions in one batch, and adds each definition that has metadata through a shared helper,
 * then saves. Definitions with no matching metadata are skipped without logging. An empty array
 * returns before anything is loaded or saved.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class AddResourceDefinitionsCommandHandler(
    ISerializerProxy serializerProxy,
    IMetadataReader metadataReader,
    ILogger<AddResourceDefinitionsCommandHandler> logger
    ) : ICommandHandler<AddResourceDefinitionsCommand>
{
    /// <summary>
    /// Built once per handler instance from the injected serializer proxy and reused for every
    /// definition this handler adds.
    /// </summary>
    private readonly ProjectResourceDefinitionAddHelper _addHelper = new(serializerProxy);

    public async Task HandleAsync(AddResourceDefinitionsCommand command, CancellationToken cancellationToken = default)
    {
        logger.LogInformation(
            "Add resource definitions {definitions} to solution {solution}",
            string.Join(", ", command.ResourceDefinitions.Select(x => $"{x.Kind} - {x.Type}")), command.Context);

        // early exit
        if (command.ResourceDefinitions.Length == 0)
            return;

        // load the solution definition
        var solution = await command.Context.LoadAsync(cancellationToken);

        // get resource metadata for all resource definitions to be added
        var resourceIdentifiers = command.ResourceDefinitions
            .Select(x => x.ToResourceIdentifier()).ToList();
        // One batched lookup instead of one call per definition; the result is keyed by resource
        // identifier.
        var resourceMetadataVersions = await metadataReader.GetResourcesMetadataAsync(resourceIdentifiers, cancellationToken);

        // add each resource definition for which metadata was found
        foreach (var resourceDefinition in command.ResourceDefinitions)
        {
            // Rebuilds the identifier so the definition can be matched against the batched result.
            if (resourceMetadataVersions.TryGetValue(resourceDefinition.ToResourceIdentifier(), out var resourceMetadataVersion))
            {
                // Pairs the definition with its metadata version so the helper receives both
                // together.
                var enhancedResourceDefinition = new EnhancedResourceDefinition(resourceDefinition, resourceMetadataVersion);
                _addHelper.TryAddResourceToSolution(solution, enhancedResourceDefinition);
            }

        }

        // save changes to disk
        await command.Context.SaveChangesAsync(cancellationToken);
    }
}
