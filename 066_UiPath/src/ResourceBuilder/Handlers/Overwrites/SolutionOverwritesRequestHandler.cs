/*
 * Builds the overwrites view of a solution. It loads the solution, reads the stored overwrites for
 * the context and computes their validation errors. It then fetches metadata for every resource in
 * order to filter and judge them. Each visible non-artefact resource becomes a DTO that carries
 * its debug-provisioning flag, its stored overwrite matched by key, and its validation error. If
 * any overwrite targets an existing folder with a path, the result also links to that folder in
 * Orchestrator.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Overwrites;

public class SolutionOverwritesRequestHandler(
    IMetadataReader metadataReader,
    IResourceBuilderAccessProvider resourceBuilderAccessProvider,
    IResourceOverwritesService resourceOverwritesService,
    ILogger<SolutionOverwritesRequestHandler> logger)
    : IRequestHandler<SolutionOverwritesRequest, SolutionOverwritesDto>
{
    public async Task<SolutionOverwritesDto> HandleAsync(SolutionOverwritesRequest request, CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Get overwrites for solution {Solution}", request.Context);

        var solution = await request.Context.LoadAsync(cancellationToken);

        var resourceOverwrites = await resourceOverwritesService.GetResourceOverwritesAsync(
            request.Context,
            cancellationToken);

        // This count is of all stored overwrites, before any filtering to visible resources.
        logger.LogInformation("Get overwrites read {overwrites} overwrites for user {user} tenant {tenant} for solution {Solution}",
            resourceOverwrites.Count,
            resourceBuilderAccessProvider.GetUserKeyAsync(cancellationToken),
            resourceBuilderAccessProvider.GetTenantKeyAsync(cancellationToken),
            request.Context);

        var overwritesValidationErrors = await resourceOverwritesService.GetOverwritesValidationErrors(
            solution,
            resourceOverwrites,
            cancellationToken);

        // Fetch metadata for all resources to determine if they support debug provisioning
        var identifiers = solution.Resources.Select(x => x.ToResourceIdentifier());
        var metadata = await metadataReader.GetResourcesMetadataAsync(identifiers, cancellationToken);
        // This is a deferred query, so it is evaluated again both for the hidden-key filter and
        // for the loop below.
        var nonArtefactResources = solution.Resources.Where(x => !x.IsArtefactResource);
        // Hidden keys come from the full non-artefact set, not only the visible one, and are
        // handed to each debug-provisioning check.
        var hiddenKeys = nonArtefactResources.FilterHiddenUnsupportingDebugProvisioningKeys(metadata);

        // Whether duplicates are dropped depends on how ResourceOverwritesDto defines equality;
        // with default reference equality every DTO is kept.
        var resources = new HashSet<ResourceOverwritesDto>();

        foreach (var solutionResource in nonArtefactResources.FilterVisibleFolderResources(metadata))
        {
            var resourceOverwritesDto = Mappings.Mapper.MapToResourceOverwritesDto(solutionResource);
            // Metadata is indexed directly by identifier, so each visible resource needs an entry
            // in the map fetched above.
            resourceOverwritesDto.SupportsDebugProvisioning = solutionResource.SupportsDebugProvisioning(solution, metadata[solutionResource.ToResourceIdentifier()], hiddenKeys);
            // When no stored entry has this key, FirstOrDefault yields a default pair, so the
            // DTO's overwrite is left at the default value.
            resourceOverwritesDto.Overwrite = resourceOverwrites.FirstOrDefault(x => x.Key == solutionResource.Key).Value;

            // set validation error for each resource
            ResourceOverwritesDto.SetValidationError(overwritesValidationErrors, solutionResource, resourceOverwritesDto);

            resources.Add(resourceOverwritesDto);
        }

        var result = new SolutionOverwritesDto
        {
            Resources = resources
        };

        // Only existing-folder overwrites with a non-empty path can supply install-folder details;
        // all others are ignored here.
        var installOverwrites = resourceOverwrites.Values.Where(x => x.Type == OverwriteType.ExistingFolder && !string.IsNullOrEmpty(x.FolderPath)).ToList();
        if (installOverwrites.Count != 0)
        {
            var orchestratorUrl = await resourceBuilderAccessProvider.GetResourceUrlAsync("orchestrator", cancellationToken);
            // The first path in default string order wins, so of "Shared" and "Shared/B" the
            // shorter "Shared" is chosen.
            var installFolderOverwrite = installOverwrites.OrderBy(x => x.FolderPath).First();

            // A null folder key interpolates as an empty string, giving a URL ending in "?fkey=".
            result.InstallFolderDetails = new InstallFolderDetails
            {
                FullyQualifiedName = installFolderOverwrite.FolderFullyQualifiedName,
                URL = $"{orchestratorUrl}?fkey={installFolderOverwrite.FolderKey}"
            };
        }

        // This count is of resource DTOs returned, which can be fewer than the stored overwrites
        // logged earlier.
        logger.LogInformation("Get overwrites returns {overwrites} overwrites for user {user} tenant {tenant} for solution {Solution}",
            result.Resources.Count,
            resourceBuilderAccessProvider.GetUserKeyAsync(cancellationToken),
            resourceBuilderAccessProvider.GetTenantKeyAsync(cancellationToken),
            request.Context);
        return result;
    }
}
