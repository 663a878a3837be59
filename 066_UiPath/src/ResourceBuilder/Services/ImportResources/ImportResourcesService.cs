using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Handlers.Resources;
using UiPath.ResourceBuilder.Models.Enums;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Services.ImportResources;

public class ImportResourcesService : IImportResourcesService
{
    private readonly IResourceOverwritesService _resourceOverwriter;
    private readonly IMetadataReader _metadataReader;
    private readonly ILogger<ImportResourcesService> _logger;
    private readonly ProjectResourceDefinitionAddHelper _addHelper;

    public ImportResourcesService(
        IResourceOverwritesService resourceOverwritesService,
        IMetadataReader metadataReader,
        ISerializerProxy serializerProxy,
        ILogger<ImportResourcesService> logger)
    {
        _resourceOverwriter = resourceOverwritesService;
        _metadataReader = metadataReader;
        _logger = logger;
        _addHelper = new ProjectResourceDefinitionAddHelper(serializerProxy);
    }

    /// <summary>
    /// Throws before any resource is touched if the target solution has no root folder.
    /// </summary>
    public async Task AddResourcesToSolution(
        ISolutionContext context,
        ISolutionContext importSolutionContext,
        SolutionDefinition solution,
        SolutionDefinition importSolution,
        ImportResourcesContext importContext,
        CancellationToken cancellationToken)
    {
        // Get the root folder from the solution definition
        var rootFolderFQN = GetRootFolderFQN(context, solution);
        var overwritesToAdd = new List<ResourceOverwrite>();

        // Ordering by name makes the import and its log sequence deterministic regardless of input
        // order.
        foreach (var resourceDefinition in importContext.Resources.OrderBy(r => r.Name))
        {
            _logger.LogInformation("Importing resource {resourceKey} from solution {sourceImportSolution} into solution {solution}",
                resourceDefinition.Key, importSolutionContext, context);
            var (resourceWasDefinedCorrectly, resource) = _addHelper.TryAddResourceToSolution(solution, resourceDefinition);
            if (resourceWasDefinedCorrectly)
            {
                // Overwrites are collected only for designer-visible resources that were added
                // successfully; hidden resources import without one.
                if (resourceDefinition.VisibleInDesigner &&
                    importContext.Overwrites.TryGetValue(resourceDefinition.Key, out var resourceOverwrite))
                {
                    overwritesToAdd.Add(resourceOverwrite);
                }

                // Replaces whatever folders the resource had in the source solution, so every
                // imported resource lands in the target root folder.
                resource.Folders = [new ResourceFolderDependency(rootFolderFQN)];

                // Add resource files
                foreach (var dependencyFile in resource.Files)
                {
                    // Copy file from source solution to target solution
                    solution.AddFile(importSolution.GetFile(dependencyFile.FileName));
                }

                _logger.LogInformation("Resource {resourceKey} was added to solution {solution}", resourceDefinition.Key, context);
            }
        }

        // Skips the overwrite service call entirely when nothing was collected.
        if (overwritesToAdd.Count > 0)
        {
            await _resourceOverwriter.ManageSolutionOverwritesAsync(context, overwritesToAdd, cancellationToken);
        }
    }

    /// <summary>
    /// Fills the caller's resourceDefinitions list in place and also returns it inside the context;
    /// preexisting entries are included in the metadata lookup.
    /// </summary>
    public async Task<ImportResourcesContext> GetImportContextAsync(
        SolutionDefinition solution,
        SolutionDefinition sourceImportSolution,
        HashSet<string> resourceKeys,
        HashSet<string> solutionOverwriteKeys,
        Dictionary<string, ResourceOverwrite> importSolutionOverwrites,
        List<ResourceDefinition> resourceDefinitions,
        CancellationToken cancellationToken)
    {
        var newOverwrites = new Dictionary<string, ResourceOverwrite>();

        // Add resources and their dependencies
        foreach (var resourceKey in resourceKeys)
        {
            // Only add resource if it exists in the source solution and doesn't already exist in the target solution and isn't an Artifact resource
            if (!sourceImportSolution.TryGetResource(resourceKey, out var resource) ||
                (solution.TryGetResource(resourceKey, out _) || ShouldSkipResource(resourceKey)) ||
                resource.IsArtefactResource)
            {
                continue;
            }

            // Dependencies are added only for resources that pass the checks above, and a
            // dependency is added even if the target already has it.
            resourceDefinitions.Add(resource);

            AddDependencies(resource);
        }

        // The indexer below throws if the reader returns no entry for an identifier. A dependency
        // reached through two paths is added once.
        var resourceMetadataMap = await _metadataReader.GetResourcesMetadataAsync(
            resourceDefinitions.Select(x => x.ToResourceIdentifier()), cancellationToken);

        return new ImportResourcesContext(
            resourceDefinitions
                .Select(x => new EnhancedResourceDefinition(x, resourceMetadataMap[x.ToResourceIdentifier()]))
                .ToList(),
            newOverwrites);

        // Recursive method to handle nested dependencies (dependency can also have another dependece which should be
        // added in importSolution, important for GetResource), possible null reference issue with TryGetResource because we dont have that dependecy in the import package, only if it gets added to importSolution and thats why we need to do it recursively
        void AddDependencies(ResourceDefinition resource)
        {
            // Dependencies missing from the source solution are skipped silently. A dependency
            // already in the list is not added or visited again.
            foreach (var dependency in resource.Dependencies)
            {
                var dependencyResource = sourceImportSolution.GetResource(dependency.Name, dependency.Kind);
                if (dependencyResource is not null &&
                    !resourceDefinitions.Any(r => r.Key == dependencyResource.Key) &&
                    !ShouldSkipResource(dependencyResource.Key))
                {
                    resourceDefinitions.Add(dependencyResource);

                    // Recursively add nested dependencies, because maybe one resourceDefinition has dependency with its own dependency,
                    // so this dependency must also be added inside the source solution. Therefore we can get its definition from the source solution using the method GetResource
                    AddDependencies(dependencyResource);
                }
            }
        }

        // Skip resources that share the same overwrite key - they're similar resources for different tenants / orgs
        bool ShouldSkipResource(string resourceKey)
        {
            // Resources without an import overwrite are never skipped.
            if (importSolutionOverwrites.TryGetValue(resourceKey, out var overwrite))
            {
                // If the target already has an overwrite with the same resource key, the resource
                // is skipped; otherwise its overwrite is recorded for import. TryAdd keeps the
                // first entry for a repeated key.
                if (!solutionOverwriteKeys.Contains(overwrite.Overwrite.ResourceKey))
                {
                    newOverwrites.TryAdd(resourceKey, overwrite);
                    return false;
                }
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Gets the root folder's fully qualified name from the solution definition.
    /// </summary>
    /// <param name="context">Solution context for error logging</param>
    /// <param name="solution">Solution definition</param>
    /// <returns>Root folder's FQN</returns>
    /// <exception cref="InvalidOperationException">If root folder is not found</exception>
    private string GetRootFolderFQN(ISolutionContext context, SolutionDefinition solution)
    {
        var rootFolder = solution.GetRootFolder();

        if (rootFolder == null)
        {
            _logger.LogError("Root folder not found for solution {solution}", context);
            throw new InvalidOperationException($"Root folder not found for solution {context}");
        }

        return rootFolder.FullyQualifiedName;
    }
}
