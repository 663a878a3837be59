using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models.Enums;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Extensions;

namespace UiPath.ResourceBuilder.Helpers;

public class SolutionDefinitionHelper(IMetadataReader metadataReader, ILogger logger)
{
    private readonly IMetadataReader _metadataReader = metadataReader;

    private readonly ILogger _logger = logger;


    /// <summary>
    /// Maps a resource type to the dependency types that are deleted along with it; for example,
    /// deleting an app also deletes its webApp process dependencies.
    /// </summary>
    private static readonly Dictionary<ResourceIdentifier, ResourceIdentifier[]> VisibleDependenciesToDelete =
        new()
        {
            {
                new ResourceIdentifier("app", null, "apps.uipath.com/v1"),
                [
                    new ResourceIdentifier("process", "webApp", "orchestrator.uipath.com/v1")
                ]
            }
        };

    /// <summary>
    /// Verify if a resource can be deleted, if not throw BadRequestException indicating a user error.
    /// </summary>
    public async Task VerifyIfResourceCanBeDeletedAsync(SolutionDefinition solution,
        ResourceDefinition resourceToDelete, bool allowProjectResourceDelete, CancellationToken cancellationToken)
    {
        // With allowProjectResourceDelete true, the project-artefact and referenced-by-others
        // checks are skipped, but the hidden-resource check below still applies.
        if (allowProjectResourceDelete == false)
        {
            // A resource with a notNull ProjectKey means is an artefact resource and can NOT be deleted.
            if (resourceToDelete.ProjectKey != null)
            {
                _logger.LogError("Project artefact resource with key {key} cannot be deleted", resourceToDelete.Key);
                throw new BadRequestException(
                    "2015",
                    LocalizableMessage.Create("SolutionResources_DeletingProjectArtefactResourceNotAllowed", resourceToDelete.Key)
                        .ToString());
            }

            // If there are no other resources that depend on this resource, then this resource can be deleted
            var resourcesWithReference =
                FindResourcesWithReference(solution, resourceToDelete);

            if (resourcesWithReference.Count > 0)
            {
                _logger.LogError(
                    "Resource with key {key} cannot be deleted because is referenced by other resources",
                    resourceToDelete.Key);
                throw new BadRequestException(
                    "2019",
                    LocalizableMessage.Create("SolutionResources_DeletingResourceReferencedByOtherResourcesNotAllowed",
                        resourceToDelete.Name,
                        string.Join(", ", resourcesWithReference
                            .Select(f => f.Name))).ToString());
            }
        }

        // A resource not visible in the designer is a hidden artefact and can NOT be deleted.
        var metadataResources = solution.Resources.Select(r => r.ToResourceIdentifier()).ToHashSet();

        var hiddenResourceKeys = await _metadataReader.GetResourcesMetadataAsync(
            metadataResources,
            cancellationToken);

        // Only resources whose metadata marks them as not visible in the designer block deletion;
        // resources absent from the metadata result are not blocked.
        var notVisibleResources = hiddenResourceKeys.Where(r => r.Value.VisibleInDesigner == false).Select(r => r.Key);
        if (notVisibleResources.ToHashSet()
            .Contains(resourceToDelete.ToResourceIdentifier()))
        {
            _logger.LogError("Project artefact resource with key {key} cannot be deleted", resourceToDelete.Key);
            throw new BadRequestException(
                "2013",
                LocalizableMessage.Create("SolutionResources_DeletingHiddenResourceNotAllowed", resourceToDelete.Key)
                    .ToString());
        }
    }

    /// <summary>
    /// Get all resources that need to be deleted, including the resource to delete and all its dependencies, transitive and visible to designers.
    /// </summary>
    public List<ResourceDefinition> GetResourcesToDelete(SolutionDefinition solutionDefinition,
        ResourceDefinition resourceToDelete)
    {
        // The resource itself is always first in the result, followed by the matching dependencies
        // gathered by the recursive calls.
        List<ResourceDefinition> ret = [resourceToDelete];

        // check if there are visible dependencies to delete
        var resourceIdentifierToDelete = resourceToDelete.ToResourceIdentifier();
        // return if there are no visible dependencies to delete
        if (!VisibleDependenciesToDelete.TryGetValue(resourceIdentifierToDelete, out var dependencyIdentifiersToDelete) ||
            dependencyIdentifiersToDelete.Length == 0)
        {
            return ret;
        }

        // Find all visible resource dependencies to delete
        FindResourceDependencies(solutionDefinition, resourceToDelete, throwIfMissing: false).Values
            .Where(r => dependencyIdentifiersToDelete.Contains(r.ToResourceIdentifier()))
            .ForEach(r => ret.AddRange(GetResourcesToDelete(solutionDefinition, r)));

        return ret;
    }


    /// <summary>
    /// Removes hidden resources ex: bucet_type that has no reference to other resources after deleting the given resource.
    /// It is recursive as there might be nested hidden resources with no reference as well.
    /// Return: the list of removed resources
    /// </summary>
    public async Task<HashSet<ResourceDefinition>> RemoveHiddenResourcesWithNoRef(
        SolutionDefinition solutionDefinition,
        CancellationToken cancellationToken,
        ResourceDefinition? resourceToDelete = null)
    {
        // transform to resource metadata
        var metadataResources = solutionDefinition.Resources.Select(r => r.ToResourceIdentifier()).ToHashSet();

        // get all hidden resources keys
        var hiddenResourceKeys = await _metadataReader.GetResourcesMetadataAsync(
            metadataResources,
            cancellationToken);

        // Reduces the metadata to the set of keys of resources treated as hidden, which the
        // private overload uses to pick removal candidates.
        var hiddenResourceKeysFilter = solutionDefinition.Resources.FilterHiddenResourceKeys(hiddenResourceKeys);

        return RemoveHiddenResourcesWithNoRef(solutionDefinition, resourceToDelete,
            hiddenResourceKeysFilter);
    }

    /// <summary>
    /// Removes from every other resource both its dependency entries on the given resource and any
    /// values in its reference properties that name it.
    /// </summary>
    public async Task RemoveReferencesAsync(SolutionDefinition solutionDefinition, ResourceDefinition resource,
        CancellationToken cancellationToken)
    {
        var resources = FindResourcesWithReference(solutionDefinition, resource).ToHashSet();

        if (resources.Count == 0)
        {
            return;
        }

        var resourceIdentifiers = resources.Select(r => r.ToResourceIdentifier());

        var metadataResources = await _metadataReader.GetResourcesMetadataAsync(resourceIdentifiers,
            cancellationToken);

        foreach (var r in resources)
        {
            // remove the dependency if it's the resource to remove

            r.Dependencies.RemoveWhere(d => IsDependencyToResource(resource, d));

            // loop through all reference_data properties, remove the dependency, and remove the property if it has no more dependencies
            var referenceProperties = metadataResources[r.ToResourceIdentifier()].Spec.Where(x =>
                    x.IsAnyReferenceProperty && x.IsFileReferenceProperty == false)
                .ToList();

            foreach (var refProp in referenceProperties)
            {
                // need to check if the resource need to be unlinked from app, but the app does not have a reference property
                if (r.Spec.TryGetValue(refProp.Property, out var propertyValue) == false)
                {
                    continue;
                }


                var dependency = new ResourceProperty(refProp.Property, propertyValue)
                    .GetReferences();

                if (dependency.Count == 0)
                {
                    continue;
                }


                // remove if it has a reference to the resource to remove
                var removeReferenceCount = dependency.RemoveAll(reference =>
                    reference.Name != null && resource.Name.InvariantEquals(reference.Name)
                    && refProp.ReferenceKind != null && refProp.ReferenceKind.InvariantEquals(resource.Kind));

                if (removeReferenceCount <= 0)
                {
                    continue;
                }

                // A single reference property is set to null once its reference is removed; a list
                // property keeps the references that remain.
                r.Spec[refProp.Property] =
                    refProp.IsSingleReferenceProperty
                        ? null
                        : dependency.Select(x => x.ToObject()).ToList();
            }
        }
    }

    /// <summary>
    /// Remove files that are not referenced by any resource.
    /// Return: the list of removed files
    /// </summary>
    public HashSet<FileDefinition> RemoveFileWithNoRef(SolutionDefinition solutionDefinition)
    {
        var filesToRemove = new HashSet<FileDefinition>();

        foreach (var file in solutionDefinition.Files)
        {
            // check if the file is referenced by any resource
            var resources = FindResourcesForFile(solutionDefinition, file);

            if (resources.Count > 0)
            {
                continue;
            }

            // remove the file if it is not referenced by any resource
            _logger.LogWarning("File with name '{name}', kind '{kind}', key '{key}' not referenced by any resource.", file.Name, file.Kind, file.Key);
            filesToRemove.Add(file);
        }

            
            
        if (filesToRemove.Count > 0)
        {
            _logger.LogInformation("Files removed: {files}",
                string.Join(',', filesToRemove.Select(p => p.Name)));
            //remove unreferenced files from solution files
            solutionDefinition.Files = [..solutionDefinition.Files.Where(p => !filesToRemove.Contains(p))];
        }

        return filesToRemove;
    }

    public static List<ResourceDefinition> FindResourcesForFile(SolutionDefinition solutionDefinition,
        FileDefinition file)
    {
        // A file is referenced when a resource lists a file entry with the same name and kind,
        // compared case-insensitively.
        var matchingResources = solutionDefinition.Resources
            .Where(r => r.Files.Any(f =>
                string.Equals(f.FileName, file.Name, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(f.Kind, file.Kind, StringComparison.OrdinalIgnoreCase)
            ));
        // AppVersion files additionally require an AppVersion resource whose uiappFile spec value
        // equals the file key.
        if (string.Equals(file.Kind, WellKnownKinds.AppVersion.ToString(), StringComparison.OrdinalIgnoreCase))
        {
            matchingResources = matchingResources
                .Where(r => string.Equals(r.Kind, WellKnownKinds.AppVersion.ToString(), StringComparison.OrdinalIgnoreCase))
                .Where(r => r.Spec.TryGetValue("uiappFile", out var uiapp) &&
                            string.Equals(uiapp?.ToString(), file.Key, StringComparison.OrdinalIgnoreCase));
        }

        List<ResourceDefinition> resources = [];
        resources.AddRange(matchingResources);

        return resources;
    }

    /// <summary>
    /// Find all resources that are dependencies of the given resource.
    /// A dependency is considered missing if it does not resolve to a resource in the given solution.
    /// </summary>
    public Dictionary<ResourceDependency, ResourceDefinition> FindResourceDependencies(
        SolutionDefinition solutionDefinition, ResourceDefinition resource, bool throwIfMissing = true, ISolutionContext? context = null)
    {
        if (resource.Dependencies.Count == 0)
        {
            return [];
        }

        Dictionary<ResourceDependency, ResourceDefinition> foundDependencies = [];
        // Adding Dependencies
        List<ResourceDependency> missingDependencies = [];

        //---- Dependencies ---------------------------------------------------

        foreach (var dependency in resource.Dependencies)
        {
            // The first resource that matches by trimmed name and kind wins; later matches are
            // ignored.
            var dep = solutionDefinition.Resources.FirstOrDefault(r => IsDependencyToResource(r, dependency));

            if (dep is not null)
            {
                foundDependencies.Add(dependency, dep);
            }
            else
            {
                _logger.LogError(
                    "Dependency with name '{name}', kind '{kind}' not found in solution {solutionKey}",
                    dependency.Name, dependency.Kind, solutionDefinition.Key);
                missingDependencies.Add(dependency);
            }
        }

        if (missingDependencies.Count > 0 & throwIfMissing)
        {
            _logger.LogError("Dependencies {dependencies} not found in solution {solutionKey}",
                string.Join(", ", missingDependencies.Select(x => x.Name)), solutionDefinition.Key);
            throw new ResourceDependencyNotFoundException(missingDependencies.ToArray(), solutionDefinition, context);
        }

        return foundDependencies;
    }


    /// <summary>
    /// Find all resources that reference the given resource.
    /// </summary>
    public static HashSet<ResourceDefinition> FindResourcesWithReference(SolutionDefinition solutionDefinition,
        ResourceDefinition resource)
    {
        return solutionDefinition.Resources
            .Except(new SingleElementEqualityComparer<ResourceDefinition>(resource))
            .Where(r => r.Dependencies.Any(d => IsDependencyToResource(resource, d)))
            .ToHashSet();
    }

    /// <summary>
    /// Check whether a resource candidate matches the given dependency by name and kind.
    /// </summary>
    public static bool IsDependencyToResource(ResourceDefinition resource, ResourceDependency dependency)
    {
        // Names and kinds are trimmed before comparing, so " Queue " matches "queue" if
        // InvariantEquals ignores case.
        return resource.Name.Trim().InvariantEquals(dependency.Name.Trim()) &&
               resource.Kind.Trim().InvariantEquals(dependency.Kind.Trim());
    }

    public async Task<bool> ReplaceDuplicateKeysAsync(SolutionDefinition solution, CancellationToken cancellationToken)
    {
        var groupsWithDuplicates = 
            solution.Resources.GroupBy(r => r.Key)
                .Where(g => g.Count() > 1)
                .ToList();
        if (groupsWithDuplicates.Count == 0)
        {
            return false;
        }
        // Maps (removed duplicate name, lowercased kind) to the name of the first resource in its
        // key group, so dependencies and reference properties that named a removed duplicate are
        // redirected to the kept one.
        Dictionary<(string, string), string> deletedDuplicates = new();
        foreach (var group in groupsWithDuplicates)
        {
            string? replacement = null;
            foreach (var resource in group)
            {
                // The first resource of each key group is kept and supplies the replacement name;
                // every later one in the group is removed from the solution.
                if (replacement == null)
                {
                    replacement = resource.Name;
                    continue;
                }
                // If two removed duplicates share both name and kind, even across different key
                // groups, the first mapping is kept.
                deletedDuplicates.TryAdd((resource.Name, resource.Kind.ToLower()), replacement);
                _logger.LogWarning("Removing duplicate resource key '{groupKey}' with kind '{kind}'", resource.Key, resource.Kind);
                solution.Resources.Remove(resource);
            }
        }
        // Metadata is read after the duplicates are removed, so only surviving resources are
        // looked up; the indexer below assumes every surviving resource has an entry.
        var metadataResources = solution.Resources.Select(x => x.ToResourceIdentifier());
        var metadataResourceProperties =
            await _metadataReader.GetResourcesMetadataAsync(metadataResources, cancellationToken);
        foreach (var resource in solution.Resources)
        {
            if (resource.Dependencies == null || resource.Dependencies.Count == 0)
            {
                continue;
            }
            foreach (var dependency in resource.Dependencies)
            {
                if (deletedDuplicates.TryGetValue((dependency.Name, dependency.Kind.ToLower()), out var newName))
                {
                    dependency.Name = newName;
                }
            }

            var referenceProperties = metadataResourceProperties[resource.ToResourceIdentifier()].Spec
                .Where(x => x.IsAnyReferenceProperty && x.IsFileReferenceProperty == false);
            foreach (var referenceProperty in referenceProperties)
            {
                // need to check if the resource need to be unlinked from app, but the app does not have a reference property
                if (resource.Spec.TryGetValue(referenceProperty.Property, out var propertyValue) == false)
                {
                    continue;
                }

                var dependency =
                    new ResourceProperty(referenceProperty.Property, propertyValue)
                        .GetReferences();
                if (dependency.Count == 0)
                {
                    continue;
                }
                foreach (var reference in dependency)
                {
                    // Reference properties carry no kind per value, so the property's
                    // ReferenceKind is used to build the lookup key.
                    if (reference.Name != null && referenceProperty.ReferenceKind != null &&
                        deletedDuplicates.TryGetValue((reference.Name, referenceProperty.ReferenceKind.ToLower()),
                            out var newName))
                    {
                        reference.Name = newName;
                    }
                }

                // A single reference property is rewritten from its first reference; a list
                // property is rewritten from all of them, including those not renamed.
                resource.Spec[referenceProperty.Property] =
                    referenceProperty.IsSingleReferenceProperty
                        ? dependency[0].ToObject()
                        : dependency.Select(x => x.ToObject()).ToList();
            }
        }

        return true;
    }


    /// <summary>
    /// Removes hidden resources ex: bucet_type that has no reference to other resources after deleting the given resource.
    /// It is recursive as there might be nested hidden resources with no references as well.
    /// Return: the list of removed resources
    /// </summary>
    private HashSet<ResourceDefinition> RemoveHiddenResourcesWithNoRef(
        SolutionDefinition solutionDefinition, ResourceDefinition? resourceToDelete,
        HashSet<string> hiddenResourceKeys)
    {
        // Note: using ToHashSet to avoid deferred execution and eliminate multiple enumeration
        var toRemove = solutionDefinition.Resources.Where(r => hiddenResourceKeys.Contains(r.Key))
            .Where(r => FindResourcesWithReference(solutionDefinition, r).Count == 0).ToHashSet();

        // Adds hidden direct dependencies of the resource being deleted even if that resource
        // still references them, as long as no other resource in its project does.
        GetDeletableHiddenResourceForResourceToDelete(solutionDefinition, resourceToDelete, hiddenResourceKeys, toRemove);

        if (toRemove.Count > 0)
        {
            _logger.LogInformation("Resources skipped: {resources}",
                string.Join(',', toRemove.Select(p => p.Key)));
            
            //remove resources from solution
            solutionDefinition.Resources = [..solutionDefinition.Resources.Where(r => !toRemove.Contains(r))];

            // recursive call to remove any other hidden resources that are not needed anymore
            toRemove.AddRange(RemoveHiddenResourcesWithNoRef(solutionDefinition, resourceToDelete, hiddenResourceKeys));
        }

        return toRemove;
    }

    /// <summary>
    /// Only resources with the same ProjectKey as resourceToDelete count as references, and
    /// resourceToDelete itself is excluded by reference identity. Callers pass a non-null
    /// resourceToDelete.
    /// </summary>
    private static bool NoOtherResourceReferencesHiddenResource(SolutionDefinition solution, ResourceDefinition? resourceToDelete, ResourceDependency resourceDependency) =>
        !solution.Resources.Any(r =>
            !ReferenceEquals(r, resourceToDelete) &&
            r.ProjectKey == resourceToDelete.ProjectKey &&
            r.Dependencies.Any(dep => dep.Name.Trim().InvariantEquals(resourceDependency.Name.Trim())
                                      && dep.Kind.Trim().InvariantEquals(resourceDependency.Kind.Trim())));

    private static void GetDeletableHiddenResourceForResourceToDelete(SolutionDefinition solutionDefinition,
        ResourceDefinition? resourceToDelete, HashSet<string> hiddenResourceKeys, HashSet<ResourceDefinition> toRemove)
    {
        // add to remove hidden dependencies to be deleted 
        if (resourceToDelete is not null)
        {
            foreach (var dependency in resourceToDelete.Dependencies)
            {
                // Candidates are restricted to hidden resources in the same project that match
                // this dependency by name and kind.
                var deps = solutionDefinition.Resources
                    .Where(r => r.ProjectKey == resourceToDelete.ProjectKey &&
                                hiddenResourceKeys.Contains(r.Key) && IsDependencyToResource(r, dependency))
                    .ToHashSet();
                foreach (var dependee in deps.Where(r => !toRemove.Contains(r)))
                {
                    if (NoOtherResourceReferencesHiddenResource(solutionDefinition, resourceToDelete, dependency))
                    {
                        toRemove.Add(dependee);
                    }
                }
            }
        }
    }
}
