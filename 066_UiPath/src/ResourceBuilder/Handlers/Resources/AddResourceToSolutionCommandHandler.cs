/*
 * Adds a resource from FPS to a local solution. It returns the solution's existing copy if the key
 * is already there; otherwise it exports the resource together with its related definitions and
 * gives them fresh keys. It then adds each definition to the solution, falling back to an existing
 * resource whose spec is equal. For renamed resources it rewrites dependency names, reference
 * properties and file names. Last, it remaps references to the new keys, puts folder resources in
 * the root folder, saves the files and the solution, and registers overwrites for the visible
 * resources that were newly added.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Enums;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Helpers;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Domain.ValueObjects;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class AddResourceToSolutionCommandHandler : ICommandHandler<AddResourceToSolutionCommand, SolutionResource>
{
    private readonly IMetadataReader _metadataReader;
    private readonly IResourceOverwritesService _resourceOverwritesService;
    private readonly ILogger<AddResourceToSolutionCommandHandler> _logger;
    private readonly IImportResourceHelper _importResourceHelper;
    private readonly IServiceProvider _serviceProvider;
    private readonly ProjectResourceDefinitionAddHelper _addHelper;

    public AddResourceToSolutionCommandHandler(
        IMetadataReader metadataReader,
        ISerializerProxy serializerProxy,
        IServiceProvider serviceProvider,
        IResourceOverwritesService resourceOverwritesService,
        ILogger<AddResourceToSolutionCommandHandler> logger,
        IImportResourceHelper importResourceHelper)
    {
        _metadataReader = metadataReader;
        _serviceProvider = serviceProvider;
        _resourceOverwritesService = resourceOverwritesService;
        _logger = logger;
        _importResourceHelper = importResourceHelper;
        // The add helper is built here from the serializer proxy rather than injected, so each
        // handler instance owns one.
        _addHelper = new ProjectResourceDefinitionAddHelper(serializerProxy);
    }

    /// <summary>
    /// Handles adding a resource reference to the current solution definition by exporting it from FPS
    /// and adding the related resource definitions to the local solution definition.
    /// An extra save operation will be performed to save the resource definition files.
    ///
    /// Some processing considerations are:
    /// - We need to normalize the references between the imported resource definitions as the resource keys are regenerated
    /// - We need to normalize the folder references of all resources so that they are all in the same folder
    /// </summary>
    public async Task<SolutionResource> HandleAsync(AddResourceToSolutionCommand command, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Add resource {resourceKey} of kind {kind} to solution {solution}", command.ResourceReference.Key, command.ResourceReference.Kind, command.Context);
        var solution = await command.Context.LoadAsync(cancellationToken);
        // Kind and Type are lower-cased at the first character in place, before the reference is
        // used for the lookup and the later kind/type match.
        NormalizeResourceDefinition(command.ResourceReference);

        // An existing key short-circuits the export, so nothing is saved and no overwrites are
        // touched.
        bool resourceExists = solution.TryGetResource(command.ResourceReference.Key, out var requestedResource);
        if(resourceExists)
        {
            var result = Mapper.MapToSolutionResource(requestedResource!, solution);
            _logger.LogInformation("Return existing resource {ResourceReferenceKey} from solution {solution}", command.ResourceReference.Key, command.Context);
            return result;
        }

        var exportResourceResult = await _importResourceHelper.ExportResourceAsync(command.ResourceReference, cancellationToken);
        var exportedPayload = exportResourceResult;
        var fileDefinitionsDict = exportedPayload.FileDefinitions;
        var newResourceDefinitions = await _importResourceHelper.MapToResourceDefinitionsAsync(exportedPayload.ResourceDefinitions, cancellationToken);
        // From here on every new definition carries a generated key, and the returned map goes
        // from exported key to solution key.
        var newResourceKeys = GenerateNewResourceKeys(newResourceDefinitions);

        requestedResource = null;
        bool resourceAdded = false;
        HashSet<string> existingResourceKeys = [];
        List<ResourceFileInfo> filesToBeSaved = [];

        // The loop walks a copy because definitions that are not added are removed from the list
        // inside it.
        foreach (var resourceDefinition in newResourceDefinitions.ToArray())
        {
            string originalResourceName = resourceDefinition.Name;
            var (added, resource) = _addHelper.TryAddResourceToSolution(solution, resourceDefinition);
            // When an equal resource already exists, the returned resource is that existing one;
            // the map is redirected to its key so that later reference updates point at it, and
            // the rest of the loop body still runs against it.
            if (!added)
            {
                _logger.LogError("Resource with key {resourceKey} of kind {kind} and type {type} was not added to solution because another resource with same spec already exists", resource.Key, resource.Kind, resource.Type);
                newResourceDefinitions.Remove(resourceDefinition);
                MarkExistingResource(resourceDefinition, resource, newResourceKeys, existingResourceKeys);
            }

            _logger.LogError("Resource with key {resourceKey} of kind {kind} and type {type} was added to solution", resource.Key, resource.Kind, resource.Type);

            //Update the dependencies of the added resource
            await ProcessResourceDependenciesAsync(solution, originalResourceName, resource, newResourceKeys, cancellationToken);

            //Update or clean-up the file references of the added resource
            ProcessResourceDefinitionFileRefs(solution, resourceDefinition,originalResourceName, fileDefinitionsDict, filesToBeSaved);

            // The first resource whose kind matches and whose type matches (or where either type
            // is empty) becomes the result; keys are not compared, and later matches are ignored.
            if (requestedResource is null
                && string.Equals(resource.Kind, command.ResourceReference.Kind, StringComparison.OrdinalIgnoreCase)
                && (string.IsNullOrEmpty(command.ResourceReference.Type) || string.IsNullOrEmpty(resource.Type) || string.Equals(resource.Type, command.ResourceReference.Type, StringComparison.OrdinalIgnoreCase)))
            {
                requestedResource = resource;
                resourceAdded = added;
            }
        }

        if (requestedResource is null)
        {
            _logger.LogError("FPS did not export the requested resource {resourceKey} for solution {solution}.", command.ResourceReference.Key, command.Context);
            throw new InvalidOperationException(LocalizableMessage.CreateString("Resource_NotAddedInSolution", [command.ResourceReference.Key]));
        }

        // This is skipped when nothing new was added, for example when every exported definition
        // already existed.
        if (resourceAdded || newResourceDefinitions.Count > 0)
        {
            // References are remapped only after the loop, because the loop's redirects of
            // existing resources must already be in the key map.
            NormalizeResourceDefinition(newResourceDefinitions, newResourceKeys);

            NormalizeFolderRefs(newResourceDefinitions, solution);

            // Design-time files are saved before the solution definition itself.
            await SaveResourceDefinitionsFilesAsync(command.Context, filesToBeSaved, cancellationToken);

            await command.Context.SaveChangesAsync(cancellationToken);

            var visibleResourceKeys = newResourceDefinitions.Where(x => x.VisibleInDesigner).Select(x => x.Key).ToHashSet(StringComparer.InvariantCultureIgnoreCase);
                // Overwrites are created only for new keys of visible resources that were not
                // redirected to existing ones; each overwrite is looked up by the exported key.
                var newOverwrites = newResourceKeys
                    .Where(x => visibleResourceKeys.Contains(x.Value) && !existingResourceKeys.Contains(x.Value))
                    .Select(x => new ResourceOverwrite
                    {
                        SolutionResourceKey = x.Value,
                        Overwrite = exportedPayload.Overwrites[x.Key]
                    })
                    .ToList();

            await _resourceOverwritesService.ManageSolutionOverwritesAsync(command.Context, newOverwrites, cancellationToken);
        }

        return Mapper.MapToSolutionResource(requestedResource, solution);
    }

    /// <summary>
    /// Runs only for a resource that the add helper renamed. It repairs dependencies and reference
    /// properties in the newly added resources that still point at the original name.
    /// </summary>
    private async Task ProcessResourceDependenciesAsync(
    SolutionDefinition solution,
    string originalResourceName,
    ResourceDefinition resource,
    Dictionary<string, string> newResourceKeys,
    CancellationToken cancellationToken)
    {
        if (string.Equals(resource.Name, originalResourceName, StringComparison.OrdinalIgnoreCase))
            return;

        // The set holds the solution keys after redirection, so it can include existing resources
        // that matched.
        var newKeys = new HashSet<string>(newResourceKeys.Values, StringComparer.OrdinalIgnoreCase);
        //the name ending with _### (eg: process_123) or may be exactly the same (process)
        var sameNameRegex = new Regex($"^{Regex.Escape(originalResourceName)}(_\\d+)?$", RegexOptions.CultureInvariant, TimeSpan.FromMilliseconds(200));
        foreach (var resourceDef in solution.Resources.Where(r => newKeys.Contains(r.Key)))
        {
            // don't bother checking references if dependency was not updated
            if (!UpdateDependency(resource, sameNameRegex, resourceDef))
                continue;

            // Reference properties are rewritten only for definitions whose dependency list
            // contained the renamed resource.
            await UpdateReferencePropsAsync(resource, sameNameRegex, resourceDef, cancellationToken);
        }
    }

    /// <summary>
    /// Renames at most one dependency: the first with the same kind and a name that matches the
    /// pattern. It returns whether one was found.
    /// </summary>
    private static bool UpdateDependency(ResourceDefinition resource, Regex sameNameRegex, ResourceDefinition resourceDef)
    {
        foreach (var dependency in resourceDef.Dependencies)
        {
            if (!string.Equals(dependency.Kind, resource.Kind, StringComparison.OrdinalIgnoreCase)) continue;
            if (!sameNameRegex.IsMatch(dependency.Name)) continue;

            // if resource was renamed then update the dependency name
            dependency.Name = resource.Name;
            return true;
        }

        return false;
    }

    private async Task UpdateReferencePropsAsync(ResourceDefinition resource, Regex sameNameRegex, ResourceDefinition resourceDef, CancellationToken cancellationToken)
    {
        var resourceIdentifier = resourceDef.ToResourceIdentifier(false, false);
        // Metadata is fetched for this one definition, and the first entry is taken as its
        // description.
        var resourceMetadata = (await _metadataReader.GetResourcesMetadataAsync([resourceIdentifier], cancellationToken)).First();
        // Only non-file reference properties are handled here; file references go through
        // ProcessResourceDefinitionFileRefs.
        foreach (var resourceProperty in resourceMetadata.Value.Spec.Where(x =>
                     // if resource is not a file
                     x.IsAnyReferenceProperty && !x.IsFileReferenceProperty))
        {
            if (!resourceDef.Spec.TryGetValue(resourceProperty.Property, out var propValue))
                continue;
            // get the references from the resource prop
            var references = new ResourceProperty(resourceProperty.Property, propValue).GetReferences();
            if (references.Count == 0)
                continue;

            // iterate over each property value
            foreach (var referencePropertyValue in references)
            {
                // process references that have a name
                bool nameMaybeIncludesKey = referencePropertyValue.Name is not null;
                // A reference is retargeted only when its name matches the pattern and the
                // property refers to the renamed resource's kind, so that same-named resources of
                // other kinds are left alone.
                if (nameMaybeIncludesKey && sameNameRegex.IsMatch(referencePropertyValue.Name!)
                                           // skip references that don't refer to the type of the resource
                                           && resourceProperty.ReferenceKind is not null && resourceProperty.ReferenceKind.Equals(resource.Kind, StringComparison.InvariantCultureIgnoreCase))
                {
                    referencePropertyValue.Name = resource.Name;
                    referencePropertyValue.Key = resource.Key;
                }
            }

            // update the spec property to allow multiple meaning array instead of single reference
            resourceDef.Spec[resourceProperty.Property] = resourceProperty.IsSingleReferenceProperty
                ? references[0].ToObject()
                : references.Select(x => x.ToObject()).ToList();
        }
    }

    private static void NormalizeResourceDefinition(ResourceReferenceModel resource)
    {
        resource.Kind = resource.Kind.ToLowerFirstChar();
        resource.Type = resource.Type?.ToLowerFirstChar();
    }

    /// <summary>
    /// The dictionary maps exported keys to solution keys. The entry whose value is the new
    /// resource's generated key is found and pointed at the existing resource's key, and that key
    /// is recorded so no overwrite is made for it. First throws if no entry matches.
    /// </summary>
    private static void MarkExistingResource(
        ResourceDefinition newResource,
        ResourceDefinition existingResource,
        Dictionary<string, string> resourceKeys,
        HashSet<string> existingResourceKeys)
    {
        // the resource already exists but could have been added by other users
        var generatedKey = resourceKeys.First(x => x.Value == newResource.Key).Key;
        resourceKeys[generatedKey] = existingResource.Key;
        existingResourceKeys.Add(existingResource.Key);
    }

    /// <summary>
    /// Normalize the folder references of all resources so that they are all in the same folder
    /// and in case the root folder does not exist, we skip the normalization
    /// </summary>
    private static void NormalizeFolderRefs(List<EnhancedResourceDefinition> resourceDefinitions, SolutionDefinition solution)
    {
        // The root folder's fully qualified name becomes the only folder of each folder-bound
        // resource.
        var rootFolder = solution.GetRootFolder();
        if (rootFolder is null)
            return;
        foreach (var res in resourceDefinitions.Where(x => x.IsFolderResource))
        {
            // force resources to be in the same folder
            res.Folders.Clear();
            res.Folders.Add(new ResourceFolderDependency(rootFolder.FullyQualifiedName));
        }
    }

    /// <summary>
    /// Replaces the key of each definition in place with a new GUID and returns the exported-to-new
    /// key map. Package resources keep their key and map to themselves; a duplicate exported key
    /// makes Add throw.
    /// </summary>
    private static Dictionary<string, string> GenerateNewResourceKeys(List<EnhancedResourceDefinition> resourceDefinitions)
    {
        HashSet<string> keyExclusions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            WellKnownKinds.Package.ToString(),
        };
        Dictionary<string, string> resourceKeys = new();
        foreach (var resourceDefinition in resourceDefinitions)
        {
            // certain resources should not have their keys regenerated because there are references like packageVersions that reference it by key
            if (keyExclusions.Contains(resourceDefinition.Kind))
            {
                resourceKeys.Add(resourceDefinition.Key, resourceDefinition.Key);
                continue;
            }
            var newKey = Guid.NewGuid().ToString();
            resourceKeys.Add(resourceDefinition.Key, newKey);
            resourceDefinition.Key = newKey;
        }

        return resourceKeys;
    }

    /// <summary>
    /// Update the file references in the resource definition to reflect the new resource name
    /// and collect the file definitions that have to be saved
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    private void ProcessResourceDefinitionFileRefs(
        SolutionDefinition solution,
        EnhancedResourceDefinition resource,
        string originalResourceName,
        Dictionary<string, FileDefinition> fileDefinitionsDict,
        List<ResourceFileInfo> filesToBeSaved)
    {
        // Files are renamed only when the resource is saved at design time and its name changed,
        // using an ordinal case-sensitive comparison.
        bool isFile = resource.SaveFileAtDesignTime && resource.Name != originalResourceName;
        // replace old file refs with new ones
        resource.Files = new HashSet<ResourceFileDependency>();
        foreach (var fileRef in resource.GetFileReferences())
        {
            // A reference to a file that the export did not return stops the whole add with an
            // exception.
            if (!fileDefinitionsDict.TryGetValue(fileRef.Value, out var file))
            {
                _logger.LogError("Resource with key {resourceKey} is referencing a file {fileReference} that is not found in the exported payload", resource.Key, fileRef.Value);
                throw new InvalidOperationException($"Resource with key {resource.Key} is referencing a file {fileRef.Value} that is not found in the exported payload");
            }

            if (isFile)
            {
                // Every occurrence of the original name is replaced; for kind "process" renamed
                // from "Invoice" to "Invoice_1", "Invoice" inside the file name becomes
                // "process_Invoice_1".
                file.Name = file.Name.Replace(originalResourceName, resource.Kind + "_" + resource.Name);
                file.Key = file.Key.Replace(originalResourceName, resource.Kind + "_" + resource.Name);
                // The spec property is pointed at the renamed file key so the reference stays
                // resolvable.
                resource.Spec[fileRef.Key] = file.Key;
            }

            // Only design-time files are queued for the separate save command; every file is still
            // added to the solution below.
            if (resource.SaveFileAtDesignTime)
            {
                filesToBeSaved.Add(new ResourceFileInfo(resource.ApiVersion, file));
            }

            resource.Files.Add(new ResourceFileDependency(file.Name, file.Kind));
            solution.AddFile(file);
        }
    }

    private async Task SaveResourceDefinitionsFilesAsync(ISolutionContext context, List<ResourceFileInfo> filesToBeSaved, CancellationToken cancellationToken)
    {
        // An empty list means no save command is sent.
        if(filesToBeSaved.Count == 0)
        {
            return;
        }
        var command = new SaveReferenceResourceFilesCommand(context, filesToBeSaved);
        await _serviceProvider.SendCommandAsync(command, cancellationToken);
    }

    private static void NormalizeResourceDefinition(List<EnhancedResourceDefinition> resourceDefinitions, Dictionary<string, string> newKeys)
    {
        foreach (var resourceDefinition in resourceDefinitions)
        {
            // References are rewritten through the exported-to-solution key map, including
            // redirects to existing resources, and secret properties are cleaned afterwards.
            resourceDefinition.UpdateReferences(newKeys);

            resourceDefinition.CleanupSecretProperties();
        }
    }
}
