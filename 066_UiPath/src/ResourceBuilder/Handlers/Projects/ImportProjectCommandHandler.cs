/*
 * Imports one project's resources from a source solution into the target solution. HandleAsync
 * loads both solutions and collects three lookups: the target's reference-overwrite keys as a set,
 * the source's reference overwrites as a dictionary, and the binding resource keys resolved
 * through a mediator request. GetProjectResourcesAsync picks the source resources whose project
 * key matches. PrepareArtefacts then edits those definitions in place, giving them a new key on
 * collision, the new project key and new names, before the import service builds the import
 * context from them. The resulting context is added to the target, and only the target context is
 * saved.
 */
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Services.ImportResources;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Bindings;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Helpers;

namespace UiPath.ResourceBuilder.Handlers.Projects;

internal class ImportProjectCommandHandler(
        IServiceProvider serviceProvider,
        IResourceOverwritesService resourceOverwritesService,
        IImportResourcesService importResourcesService,
        ILogger<ImportProjectCommandHandler> logger)
        : ICommandHandler<ImportProjectCommand>
{
    private IServiceProvider _serviceProvider = serviceProvider;
    private IResourceOverwritesService _resourceOverwritesService = resourceOverwritesService;
    private IImportResourcesService _importResourcesService = importResourcesService;
    private ILogger<ImportProjectCommandHandler> _logger = logger;

    /// <summary>
    /// One helper instance is shared by every call and is passed to the static PrepareArtefacts for
    /// process artefacts.
    /// </summary>
    private readonly PackageNameHelper _packageNameHelper = new(logger);

    public async Task HandleAsync(ImportProjectCommand command, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Importing project {sourceImportProjectKey} from solution {sourceImportSolution} into solution {solution} with new key: {newProjectKey}",
            command.SourceImportProjectKey, command.SourceImportContext, command.Context, command.NewProjectKey);

        var solution = await command.Context.LoadAsync(cancellationToken);
        var sourceImportSolution = await command.SourceImportContext.LoadAsync(cancellationToken);

        // Keeps only entries whose overwrite is of Reference type. The null-conditional skips
        // entries with no overwrite, and the set drops duplicate resource keys.
        var solutionOverwrites = (await _resourceOverwritesService.GetTenantResourceOverwritesAsync(command.Context, cancellationToken))
            .Where(x => x.Overwrite?.Type == OverwriteType.Reference)
            .Select(x => x.Overwrite.ResourceKey)
            .ToHashSet();

        // Unlike the target's set, the source's overwrites stay keyed to their full
        // ResourceOverwrite so the import service can read them.
        var sourceImportSolutionOverwrites = await _resourceOverwritesService.GetTenantResourceOverwritesDictionaryAsync(
            context: command.SourceImportContext,
            type: OverwriteType.Reference,
            cancellationToken: cancellationToken);

        // Bindings are resolved against the source context, because the project's bindings
        // describe resources of the solution being imported from.
        var bindingResourceKeys = (await _serviceProvider.SendRequestAsync<BindingOverwritesMappingRequest, BindingOverwritesMappingResult>(new BindingOverwritesMappingRequest(command.SourceImportContext, command.ProjectBindings),
            cancellationToken)).BindingResources.Select(x => x.ResourceKey).ToHashSet();

        var projectResources = await GetProjectResourcesAsync(solution, sourceImportSolution, command,
            bindingResourceKeys, solutionOverwrites, sourceImportSolutionOverwrites, cancellationToken);

        // add to solution
        await _importResourcesService.AddResourcesToSolution(command.Context, command.SourceImportContext, solution, sourceImportSolution, projectResources, cancellationToken);

        // Runs even when the project was not found, in which case an empty import context was
        // added.
        await command.Context.SaveChangesAsync(cancellationToken);
    }

    private async Task<ImportResourcesContext> GetProjectResourcesAsync(SolutionDefinition solution,
            SolutionDefinition sourceImportSolution,
            ImportProjectCommand command,
            HashSet<string> bindingResourceKeys,
            HashSet<string> solutionOverwriteKeys,
            Dictionary<string, ResourceOverwrite> importSolutionOverwrites,
            CancellationToken cancellationToken)
        {
        // An empty result is the only sign that the source solution has no such project.
        var resourceDefinitions = sourceImportSolution.Resources.Where(x => x.ProjectKey == command.SourceImportProjectKey).ToList();

        if (resourceDefinitions.Count == 0)
        {
            _logger.LogError("Solution with key {solutionKey} doesn't contain project with key {sourceImportProjectKey}",
                sourceImportSolution.Key, command.SourceImportProjectKey);

            // The handler does not throw for a missing project. It logs and imports an empty
            // context.
            return new ImportResourcesContext(new List<EnhancedResourceDefinition>(), new Dictionary<string, ResourceOverwrite>());
        }

        // prepare artefacts
        PrepareArtefacts(solution, resourceDefinitions, command, _packageNameHelper);

        var importResourcesContext = await _importResourcesService.GetImportContextAsync(solution, sourceImportSolution,
            bindingResourceKeys, solutionOverwriteKeys, importSolutionOverwrites, resourceDefinitions, cancellationToken);

        return importResourcesContext;
    }

    private static bool ExistsInCurrentSolution(SolutionDefinition solution, string solutionResourceKey)
    {
        return solution.TryGetResource(solutionResourceKey, out _);
    }

    private static void PrepareArtefacts(SolutionDefinition solution, List<ResourceDefinition> resourceDefinitions, ImportProjectCommand command, PackageNameHelper packageNameHelper)
    {
        // The project's resources name each other in their dependencies, so a dependency on one of
        // them follows its rename below.
        var projectResourceNames = resourceDefinitions.Select(r => (r.Kind, r.Name)).ToHashSet();
        foreach (var resourceDefinition in resourceDefinitions)
        {
            // If key "abc" already exists in the target, this resource gets a fresh GUID string;
            // otherwise "abc" is kept.
            resourceDefinition.Key = ExistsInCurrentSolution(solution, resourceDefinition.Key) ? Guid.NewGuid().ToString() : resourceDefinition.Key;
            resourceDefinition.ProjectKey = command.NewProjectKey;

            // Runs before the rename below, so the fallback name is still the resource's original
            // name. `??` only covers null, so an empty NewProjectName is passed through as-is.
            if (ResourceDefinitionExtensions.IsProcessArtefact(resourceDefinition))
            {
                packageNameHelper.ChangePackageName(resourceDefinition, command.NewSolutionName, command.NewProjectName ?? resourceDefinition.Name,
                    command.SourceImportSolutionName);
            }

            // An empty or null new name leaves names, spec and dependencies unchanged.
            if (!string.IsNullOrEmpty(command.NewProjectName))
            {
                resourceDefinition.Name = command.NewProjectName;

                // The spec's "name" is only replaced when it is already present, so no entry is
                // added to specs that lack one.
                if (resourceDefinition.Spec.ContainsKey("name"))
                {
                    resourceDefinition.Spec["name"] = command.NewProjectName;
                }

                // Matching uses the (Kind, Name) pairs captured before the loop. Earlier renames
                // in this loop therefore do not stop matches: a dependency (process, "Old") on a
                // project resource still becomes (process, "New").
                foreach (var dependency in resourceDefinition.Dependencies.Where(d => projectResourceNames.Contains((d.Kind, d.Name))))
                {
                    dependency.Name = command.NewProjectName;
                }
            }
        }
    }
}
