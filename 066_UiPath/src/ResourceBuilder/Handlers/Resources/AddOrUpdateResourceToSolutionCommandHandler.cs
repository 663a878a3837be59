/*
 * Adds one requested resource, with the related resources and files exported alongside it, to a
 * solution, or replaces solution copies whose spec differs. HandleAsync runs a fixed sequence. It
 * stores the command, loads the solution and returns early if the resource already exists in the
 * given folder. It then exports and validates the payload, reads metadata, and maps each exported
 * key to a solution key through tenant overwrites. Each exported definition is added or compared,
 * and the per-resource statuses fold into one status. Only an added resource or a confirmed update
 * triggers SaveAsync, which normalizes, prunes, reconciles names and persists files, solution and
 * overwrites.
 */
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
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
using UiPath.Solutions.Core.Abstractions.Mediator;
using Mapper = UiPath.ResourceBuilder.Mappings.Mapper;
using ResourceDefinition = UiPath.ResourceBuilder.Models.FileDefinitions.ResourceDefinition;

namespace UiPath.ResourceBuilder.Handlers.Resources;

/// <summary>
/// All per-call state lives in instance fields, not parameters. SetCommand, TryLoadSolution and
/// LoadDataAsync fill it before any other method reads it, so calling private steps out of that
/// order sees empty or stale data.
/// </summary>
internal class AddOrUpdateResourceToSolutionCommandHandler : ICommandHandler<AddOrUpdateResourceToSolutionCommand, AddOrUpdateResourceToSolutionResponse>
{
	/// <summary>
	/// Bounds every regex built here; a match running past 200 ms throws RegexMatchTimeoutException
	/// instead of continuing.
	/// </summary>
	private static readonly TimeSpan RegexMatchTimeout = TimeSpan.FromMilliseconds(200);
	/// <summary>
	/// Kinds for which an overwrite may also be matched by folder, kind and name when no overwrite
	/// carries the resource key; it holds only the App kind, compared ignoring case.
	/// </summary>
	private static readonly HashSet<string> _matchOverrideByNameKinds = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { WellKnownKinds.App.ToString() };
	private readonly ProjectResourceDefinitionAddHelper _addHelper;

	private readonly IMetadataReader _metadataReader;
	private readonly SolutionDefinitionHelper _helper;
	private readonly IServiceProvider _serviceProvider;
	private readonly IResourceOverwritesService _resourceOverwritesService;
	private readonly ILogger<AddOrUpdateResourceToSolutionCommandHandler> _logger;

	private readonly IImportResourceHelper _importResourceHelper;

	// Runtime
	private SolutionDefinition _solution;
	/// <summary>
	/// Exported definitions wrapped with their metadata; HandleResourceAsync rewrites each Key in
	/// place to its mapped solution key.
	/// </summary>
	private List<EnhancedResourceDefinition> _newResourceDefinitions;
	private AddOrUpdateResourceToSolutionCommand _command;
	/// <summary>
	/// Exported key (case-insensitive) to solution key: a matching overwrite's SolutionResourceKey,
	/// else the exported key itself.
	/// </summary>
	private Dictionary<string, string> _newResourceKeys;
	/// <summary>
	/// File definitions from the payload, by file key; ProcessResourceDefinitionFileRefs renames
	/// entries in place.
	/// </summary>
	private Dictionary<string, FileDefinition> _fileDefinitionsDict;
	/// <summary>
	/// Overwrites from the payload, keyed by exported resource key; read when saving import
	/// references.
	/// </summary>
	private Dictionary<string, Handlers.Overwrites.Models.Overwrite> _overwrites;
	/// <summary>
	/// Metadata for both payload and existing solution resources, keyed by identifier.
	/// </summary>
	private Dictionary<ResourceIdentifier, ResourceMetadataVersion> _resourceMetadataMap;
	/// <summary>
	/// Files of design-time resources, collected while adding and sent in one command during
	/// SaveAsync.
	/// </summary>
	private readonly List<ResourceFileInfo> _filesToBeSaved;

	public AddOrUpdateResourceToSolutionCommandHandler(IMetadataReader metadataReader, ISerializerProxy serializerProxy, IServiceProvider serviceProvider,
		IResourceOverwritesService resourceOverwritesService, ILogger<AddOrUpdateResourceToSolutionCommandHandler> logger,
		IImportResourceHelper importResourceHelper)
	{
		_metadataReader = metadataReader;
		_serviceProvider = serviceProvider;
		_resourceOverwritesService = resourceOverwritesService;
		_logger = logger;
		_importResourceHelper = importResourceHelper;
		_addHelper = new ProjectResourceDefinitionAddHelper(serializerProxy);
		_helper = new SolutionDefinitionHelper(_metadataReader, _logger);
		// Start empty so every runtime field is non-null before LoadDataAsync replaces them.
		_newResourceDefinitions = new List<EnhancedResourceDefinition>();
		_newResourceKeys = new Dictionary<string, string>();
		_fileDefinitionsDict = new Dictionary<string, FileDefinition>();
		_overwrites = new Dictionary<string, Handlers.Overwrites.Models.Overwrite>();
		_resourceMetadataMap = new Dictionary<ResourceIdentifier, ResourceMetadataVersion>();
		_filesToBeSaved = new List<ResourceFileInfo>();
	}

	public async Task<AddOrUpdateResourceToSolutionResponse> HandleAsync(AddOrUpdateResourceToSolutionCommand command, CancellationToken cancellationToken = default)
	{
		_logger.LogInformation("Add or update resource {ResourceKey} of type {ResourceKind} to solution.", command.ResourceReference.Key, command.ResourceReference.Kind);
		SetCommand(command);

		// Must precede LoadDataAsync, because payload validation and the metadata request both
		// read _solution.
		var response = await TryLoadSolution(cancellationToken);
		if (response != null) // resource was found in solution and is unchanged
		{
			return response;
		}

		await LoadDataAsync(cancellationToken);

		// Taken before the loop, while the requested definition's Key is still the exported key
		// that indexes _newResourceKeys.
		var (status, requestedResource) = GetRequestedResource();

		// Every exported definition, the requested one included, is handled once; CalculateStatus
		// lets a later result only promote an Unchanged status.
		foreach (var resourceDefinition in _newResourceDefinitions.ToArray())
		{
			var newStatus = await HandleResourceAsync(resourceDefinition, cancellationToken);
			status = CalculateStatus(status, newStatus);
		}

		// Unchanged never saves; Updated saves only with UpdateConfirmation, otherwise the
		// in-memory changes are not persisted and saved is false.
		var saved = false;
		if (status == ResourceAdditionStatus.Added ||
			(command.UpdateConfirmation && status == ResourceAdditionStatus.Updated))
		{
			await SaveAsync(cancellationToken);
			saved = true;
		}

		return CreateResponse(requestedResource, status, saved);
	}

	private void SetCommand(AddOrUpdateResourceToSolutionCommand command)
	{
		// Mutates the caller's reference object in place before it is stored.
		NormalizeResourceReference(command.ResourceReference);
		_command = command;
	}

	private async Task<AddOrUpdateResourceToSolutionResponse?> TryLoadSolution(CancellationToken cancellationToken)
	{
		_solution = await _command.Context.LoadAsync(cancellationToken);

		// Returns an Unchanged response, skipping the export, only when a folder with the
		// requested path exists and the solution already holds the requested key; that key is the
		// exported one, not one mapped through overwrites. Null means the full flow runs.
		return _solution.Folders.FirstOrDefault(x => x.Path.InvariantEquals(_command.ResourceReference.Folder?.Path)) is not null
			&& _solution.TryGetResource(_command.ResourceReference.Key, out var resource)
				? CreateResponse(resource, ResourceAdditionStatus.Unchanged, saved: false)
				: null;
	}

	/// <summary>
	/// Only an Unchanged status can change, and only to Added or Updated. For example, Unchanged
	/// with Updated gives Updated, Added with Updated stays Added, and any status with null is
	/// kept.
	/// </summary>
	private static ResourceAdditionStatus CalculateStatus(ResourceAdditionStatus currentStatus, ResourceAdditionStatus? newStatus)
	{
		if (newStatus is not null)
		{
			if (currentStatus is ResourceAdditionStatus.Unchanged)
			{
				if (newStatus is ResourceAdditionStatus.Added)
				{
					return ResourceAdditionStatus.Added;
				}

				if (newStatus is ResourceAdditionStatus.Updated)
				{
					return ResourceAdditionStatus.Updated;
				}
			}
		}

		return currentStatus;
	}

	private async Task<ResourceAdditionStatus?> HandleResourceAsync(EnhancedResourceDefinition resourceDefinition, CancellationToken cancellationToken)
	{
		// After this assignment the definition's Key is the solution key and no longer indexes
		// _newResourceKeys, which is keyed by exported keys.
		resourceDefinition.Key = _newResourceKeys[resourceDefinition.Key];

		var solutionResource = _solution.GetResourceOrDefault(resourceDefinition.Key);
		return solutionResource == null
			? AddResourceToSolution(resourceDefinition)
			: await UpdateResourceInSolution(resourceDefinition, solutionResource, cancellationToken);
	}

	/// <summary>
	/// Hidden resources (VisibleInDesigner false) are still added and get dependencies and files
	/// processed, but return null, so they never affect the overall status.
	/// </summary>
	private ResourceAdditionStatus? AddResourceToSolution(EnhancedResourceDefinition resourceDefinition)
	{
		_logger.LogWarning("Try add resource with key {ResourceKey} in solution {SolutionKey}.", resourceDefinition.Key, _solution.Key);

		ResourceAdditionStatus? status = null;

		var resource = _solution.AddResourceWithUniqueName(resourceDefinition);
		// Runs after the add so dependents in this export are retargeted to the Name the resource
		// carries in the solution, matched through its OriginalName.
		ProcessResourceDependencies(resource);
		ProcessResourceDefinitionFileRefs(resourceDefinition);

		if (resourceDefinition.VisibleInDesigner)
		{
			status = ResourceAdditionStatus.Added;
		}

		_logger.LogWarning("Resource with key {ResourceKey} was added in solution {SolutionKey}.", resourceDefinition.Key, _solution.Key);
		return status;
	}

	/// <summary>
	/// Keeps the solution copy when specs match; otherwise removes it, prunes, and adds the new
	/// definition in its place.
	/// </summary>
	private async Task<ResourceAdditionStatus?> UpdateResourceInSolution(EnhancedResourceDefinition resourceDefinition, ResourceDefinition solutionResource, CancellationToken cancellationToken)
	{
		_logger.LogWarning("Try update resource with key {ResourceKey} in solution {SolutionKey}.", resourceDefinition.Key, _solution.Key);

		var status = null as ResourceAdditionStatus?;

		// The key is present because LoadDataAsync requested metadata for every payload
		// identifier.
		var metadataVersion = _resourceMetadataMap[resourceDefinition.ToResourceIdentifier(false, false)];
		var sameContent = _addHelper.CompareResourceSpecs(resourceDefinition, solutionResource, metadataVersion);

		// With equal specs nothing is replaced; the new definition only takes the solution copy's
		// folders.
		if (sameContent)
		{
			_logger.LogWarning("Resource with key {ResourceKey} exists in solution {SolutionKey} and it has same spec.", resourceDefinition.Key, _solution.Key);
			// Update solution resource folders
			resourceDefinition.Folders = solutionResource.Folders;
		}
		else if (_solution.Resources.Remove(solutionResource))
		{
			// Runs the same pruning as SaveAsync between removing the old copy and adding the new
			// one.
			await CleanupSolutionAsync(cancellationToken);

			AddResourceToSolution(resourceDefinition);
			// Compared again because the add can rewrite spec entries and file keys in
			// ProcessResourceDefinitionFileRefs; the result chooses Unchanged or Updated below.
			sameContent = _addHelper.CompareResourceSpecs(resourceDefinition, solutionResource, metadataVersion);
		}
		else
		{
			_logger.LogWarning("Failed to update resource {ResourceKey} in solution {SolutionKey}. Resource not found.", resourceDefinition.Key, _solution.Key);
		}

		// A hidden resource returns null here even when its copy was replaced.
		if (metadataVersion.VisibleInDesigner)
		{
			status = sameContent ? ResourceAdditionStatus.Unchanged : ResourceAdditionStatus.Updated;
		}

		_logger.LogWarning("Resource with key {ResourceKey} was updated in solution {SolutionKey}.", resourceDefinition.Key, _solution.Key);
		return status;
	}

	private (ResourceAdditionStatus, EnhancedResourceDefinition) GetRequestedResource()
	{
		var resourceReference = _command.ResourceReference;

		// Throws when the export holds no definition of the requested kind and type.
		var requestedResource = FindResource(resourceReference.Kind, resourceReference.Type)
			?? throw new InvalidOperationException(LocalizableMessage.CreateString("Resource_NotAddedInSolution", resourceReference.Key));

		// Added when the mapped key is absent from the solution, otherwise Unchanged until the
		// loop in HandleAsync promotes it.
		var status = _solution.GetResourceOrDefault(_newResourceKeys[requestedResource.Key]) == null
			? ResourceAdditionStatus.Added
			: ResourceAdditionStatus.Unchanged;

		return (status, requestedResource);
	}

	/// <summary>
	/// An empty type on either side matches any type; with several matches the first in export
	/// order wins.
	/// </summary>
	private EnhancedResourceDefinition? FindResource(string kind, string? type)
	{
		return _newResourceDefinitions
			.FirstOrDefault(r => string.Equals(r.Kind, kind, StringComparison.OrdinalIgnoreCase) &&
				(string.IsNullOrEmpty(type) || string.IsNullOrEmpty(r.Type) || string.Equals(r.Type, type, StringComparison.OrdinalIgnoreCase))
			);
	}

	private AddOrUpdateResourceToSolutionResponse CreateResponse(ResourceDefinition resource, ResourceAdditionStatus status, bool saved)
	{
		return new AddOrUpdateResourceToSolutionResponse(resource.MapToSolutionResource(_solution), status, saved);
	}

	private async Task LoadDataAsync(CancellationToken cancellationToken)
	{
		var exportedPayload = await _importResourceHelper.ExportResourceAsync(_command.ResourceReference, cancellationToken);
		// Validation throws before any metadata or overwrite is read.
		ValidateExportedPayload(exportedPayload);

		var resourceIdentifiers = exportedPayload.ResourceDefinitions.Select(x => x.ToResourceIdentifier(false, false)).ToList();
		resourceIdentifiers.AddRange(_solution.Resources.Select(x => x.ToResourceIdentifier(false, false)));
		// One metadata request covers payload and solution resources, since updating and
		// reconciling read both.
		_resourceMetadataMap = await _metadataReader.GetResourcesMetadataAsync(resourceIdentifiers, cancellationToken);

		// Indexing throws if the reader returned no entry for a payload identifier.
		_newResourceDefinitions = [.. exportedPayload.ResourceDefinitions.Select(x => new EnhancedResourceDefinition(x, _resourceMetadataMap[x.ToResourceIdentifier(false, false)]))];

		var overwrites = await _resourceOverwritesService.GetTenantResourceOverwritesAsync(_command.Context, cancellationToken);
		// Only overwrites of type Reference can redirect an exported key.
		var resourceOverwrites = overwrites.Where(r => r.Overwrite?.Type == OverwriteType.Reference)
			.ToList();

		_fileDefinitionsDict = exportedPayload.FileDefinitions;
		_overwrites = exportedPayload.Overwrites;
		// Keys compare ignoring case, so two exported keys differing only in case make
		// ToDictionary throw.
		_newResourceKeys = _newResourceDefinitions.ToDictionary(x => x.Key, defSelect =>
			FindResourceWithSameOverwrite(defSelect, resourceOverwrites), StringComparer.OrdinalIgnoreCase);
	}

	private string FindResourceWithSameOverwrite(EnhancedResourceDefinition resource, List<ResourceOverwrite> resourceOverwrites)
	{
		// Key matching wins; name matching is a fallback for App kinds only. Example: exported app
		// key "k1" with no overwrite for "k1" matches an overwrite in the requested folder with
		// kind app and the same name, and maps to its SolutionResourceKey.
		var resourceOverwritesWithAssetKeys = resourceOverwrites.Where(r => r.Overwrite is not null);

		// match first based on overwrite key / solution resource key
		var overwrite = resourceOverwritesWithAssetKeys
				.FirstOrDefault(r => r.Overwrite.ResourceKey.InvariantEquals(resource.Key));

		// if not found match based on overwrite key / resource name
		if (overwrite == null && _matchOverrideByNameKinds.Contains(resource.Kind))
		{
			// Folder keys compare with ==, so a command with no folder only matches overwrites
			// whose FolderKey is null.
			overwrite = resourceOverwritesWithAssetKeys
				.Where(r => r.Overwrite.FolderKey == _command.ResourceReference.Folder?.FolderKey)
				.Where(r => r.Overwrite.Kind.InvariantEquals(resource.Kind))
				.Where(r => r.Overwrite.ResourceName.InvariantEquals(resource.Name))
				.FirstOrDefault();
		}

		return overwrite?.SolutionResourceKey ?? resource.Key;
	}

	private async Task SaveAsync(CancellationToken cancellationToken)
	{
		// Keys and references are rewritten before pruning and saving, so persisted data uses
		// solution keys.
		NormalizeResourceDefinition();
		// Folder resources lose their exported folder list and depend on the root folder instead.
		NormalizeFolderRefs();

		await CleanupSolutionAsync(cancellationToken);

		// Runs after pruning, so suffix reconciliation sees only the resources that remain.
		ReconcileUpgradedResourceReferences();

		await SaveResourceDefinitionsFilesAsync(cancellationToken);

		// The solution is saved after its referenced files are sent.
		await _command.Context.SaveChangesAsync(cancellationToken);

		// Overwrites are recorded last and only for resources still present in the solution after
		// pruning.
		await SaveResourceImportReferencesAsync(cancellationToken);
	}

	private async Task CleanupSolutionAsync(CancellationToken cancellationToken)
	{
		await _helper.RemoveHiddenResourcesWithNoRef(_solution, cancellationToken);
		_helper.RemoveFileWithNoRef(_solution);
	}

	private void ProcessResourceDependencies(ResourceDefinition resource)
	{
		_logger.LogWarning("Processing resource dependencies for resource with key {ResourceKey}.", resource.Key);

		// Find all resources that contain a version of the current resource (resource/ ...  / resource_5 ..). Keep in mind resource name may contain _
		var regex = new Regex($"^{Regex.Escape(resource.OriginalName)}(_\\d+)?$", RegexOptions.CultureInvariant, RegexMatchTimeout);

		// Limits updates to resources whose key is one of the mapped keys from this export.
		foreach (var resourceDef in _solution.Resources.Where(r => _newResourceKeys.ContainsValue(r.Key)))
		{
			// Find dependencies
			if (UpdateDependency(resource, regex, resourceDef))
			{
				// Also update reference properties
				UpdateReferenceProps(resource, regex, resourceDef);
			}
		}
	}

	/// <summary>
	/// Renames only the first dependency of the same kind whose name matches and reports it; that
	/// result gates the reference-property update.
	/// </summary>
	private static bool UpdateDependency(ResourceDefinition resource, Regex sameNameRegex, ResourceDefinition resourceDef)
	{
		foreach (var dependency in resourceDef.Dependencies)
		{
			if (string.Equals(dependency.Kind, resource.Kind, StringComparison.OrdinalIgnoreCase) &&
			    sameNameRegex.IsMatch(dependency.Name))
			{
				dependency.Name = resource.Name;
				return true;
			}
		}

		return false;
	}

	private void UpdateReferenceProps(ResourceDefinition resource, Regex sameNameRegex, ResourceDefinition resourceDef)
	{
		// Reference properties come from metadata; file references are excluded because
		// ProcessResourceDefinitionFileRefs rewrites those.
		foreach (var refProperty in _resourceMetadataMap[resourceDef.ToResourceIdentifier(false, false)].Spec.Where(x => x.IsAnyReferenceProperty && !x.IsFileReferenceProperty))
		{
			if (resourceDef.Spec.TryGetValue(refProperty.Property, out var specRef))
			{
				var references = new ResourceProperty(refProperty.Property, specRef).GetReferences();
				// Skipping empty lists also keeps references[0] below from failing.
				if (references.Count == 0)
				{
					continue;
				}

				foreach (var reference in references)
				{
					// A reference is retargeted only when the property's declared reference kind
					// equals the resource kind, and both its name and key are replaced.
					if (reference.Name != null
						&& sameNameRegex.IsMatch(reference.Name)
						&& refProperty.ReferenceKind != null
						&& refProperty.ReferenceKind.Equals(resource.Kind, StringComparison.OrdinalIgnoreCase))
					{
						reference.Name = resource.Name;
						reference.Key = resource.Key;
					}
				}

				// Writes back one object for single-reference properties and a list otherwise.
				resourceDef.Spec[refProperty.Property] = refProperty.IsSingleReferenceProperty
					? references[0].ToObject()
					: references.Select(x => x.ToObject()).ToList();
			}
		}
	}

	private static void NormalizeResourceReference(ResourceReferenceModel resource)
	{
		resource.Kind = resource.Kind.ToLowerFirstChar();
		resource.Type = resource.Type?.ToLowerFirstChar();
	}

	private void NormalizeFolderRefs()
	{
		// Without a root folder the exported folder lists are left as they are.
		var rootDef = _solution.GetRootFolder();
		if (rootDef is null)
		{
			return;
		}

		// folder resources such as process now depend on the root solution folder
		foreach (var resource in _newResourceDefinitions.Where(x => x.IsFolderResource))
		{
			resource.Folders.Clear();
			resource.Folders.Add(new ResourceFolderDependency(rootDef.FullyQualifiedName));
		}
	}

	private void ProcessResourceDefinitionFileRefs(EnhancedResourceDefinition resource)
	{
		// Files are renamed only for design-time resources whose name changed during the
		// unique-name add.
		var hasNewName = resource.SaveFileAtDesignTime && resource.Name != resource.OriginalName;

		// Files is rebuilt from the spec's file references, dropping whatever the export listed.
		resource.Files = new HashSet<ResourceFileDependency>();

		foreach (var (specKey, fileKey) in resource.GetFileReferences())
		{
			// Validation only checks that some file of that kind and name exists, so a key missing
			// from the payload is caught here.
			if (!_fileDefinitionsDict.TryGetValue(fileKey, out var fileDefinition))
			{
				throw new InvalidOperationException($"Resource with key {resource.Key} is referencing a file {fileKey} that is not found in the exported payload");
			}

			if (hasNewName)
			{
				// Replaces the original name with kind and new name. Example: OriginalName
				// "Invoice", kind "bucket", Name "Invoice_2" turns "Invoice.json" into
				// "bucket_Invoice_2.json", and the spec entry gets that key.
				fileDefinition.Name = fileDefinition.Name.Replace(resource.OriginalName, $"{resource.Kind}_{resource.Name}");
				fileDefinition.Key = fileDefinition.Key.Replace(resource.OriginalName, $"{resource.Kind}_{resource.Name}");

				// Update also the reference in the spec
				resource.Spec[specKey] = fileDefinition.Key;
			}

			if (resource.SaveFileAtDesignTime)
			{
				_filesToBeSaved.Add(new ResourceFileInfo(resource.ApiVersion, fileDefinition));
			}

			resource.Files.Add(new ResourceFileDependency(fileDefinition.Name, fileDefinition.Kind));
			// Every referenced file is registered in the solution, whether or not it is queued for
			// saving.
			_solution.AddFile(fileDefinition);
		}
	}

	private async Task SaveResourceImportReferencesAsync(CancellationToken cancellationToken)
	{
		// By this point definitions carry solution keys, so this set holds solution keys of
		// visible resources.
		var visibleResourceKeys = _newResourceDefinitions
			.Where(x => x.VisibleInDesigner)
			.Select(x => x.Key)
			.ToHashSet(StringComparer.OrdinalIgnoreCase);

		// Pairs each exported key's payload overwrite with its solution key; a payload without an
		// overwrite for that exported key makes the indexer throw.
		var overwrites = _newResourceKeys
			.Where(x => visibleResourceKeys.Contains(x.Value) && _solution.GetResourceOrDefault(x.Value) != null)
			.Select(x => new ResourceOverwrite { SolutionResourceKey = x.Value, Overwrite = _overwrites[x.Key] })
			.ToList();

		await _resourceOverwritesService.ManageSolutionOverwritesAsync(_command.Context, overwrites, cancellationToken);
	}

	private async Task SaveResourceDefinitionsFilesAsync(CancellationToken cancellationToken)
	{
		// No file to be saved
		if (_filesToBeSaved.Count == 0)
		{
			return;
		}

		// Hands file writing to another command handler via the service provider.
		var command = new SaveReferenceResourceFilesCommand(_command.Context, _filesToBeSaved);
		await _serviceProvider.SendCommandAsync(command, cancellationToken);
	}

	private void NormalizeResourceDefinition()
	{
		foreach (var resource in _newResourceDefinitions)
		{
			// Rewrites references using the exported-to-solution key map, then strips secret
			// properties before saving.
			resource.UpdateReferences(_newResourceKeys);
			resource.CleanupSecretProperties();
		}
	}

	/// <summary>
	/// Undoes numeric suffixes that point to a renamed copy that no longer exists, when the
	/// base-named resource of that kind does exist.
	/// </summary>
	private void ReconcileUpgradedResourceReferences()
	{
		// First resources of type
		var resourcesByKind = _solution.Resources.GroupBy(r => r.Kind, StringComparer.OrdinalIgnoreCase)
			.ToDictionary(g => g.Key, g => g.ToList(), StringComparer.OrdinalIgnoreCase);

		// Greedy base before a final underscore and digits. For example, "Orders_2" gives base
		// "Orders" and "A_1_2" gives "A_1"; "Orders" does not match.
		var regexToMatch = new Regex("^(?<base>.+)_\\d+$", RegexOptions.CultureInvariant, RegexMatchTimeout);

		// Reset dependencies to base name if they are not present with suffix
		// If there are dependencies with suffix as well as without suffix, they will be kept as is
		foreach (var resource in _solution.Resources)
		{
			foreach (var dependency in resource.Dependencies)
			{
				ReconcileDependencyName(resourcesByKind, regexToMatch, dependency);
			}

			ReconcileReferenceProperties(resourcesByKind, regexToMatch, resource);
		}
	}

	private void ReconcileReferenceProperties(
		Dictionary<string, List<ResourceDefinition>> resourcesByKind,
		Regex regexToMatch,
		ResourceDefinition resource)
	{
		// Resources without metadata have no known reference properties and are left untouched.
		if (!_resourceMetadataMap.TryGetValue(resource.ToResourceIdentifier(false, false), out var metadata))
		{
			return;
		}

		foreach (var refProp in metadata.Spec.Where(x => x.IsAnyReferenceProperty && !x.IsFileReferenceProperty))
		{
			ReconcileReferencePropertyNames(resourcesByKind, regexToMatch, resource, refProp);
		}
	}

	private static void ReconcileReferencePropertyNames(
		Dictionary<string, List<ResourceDefinition>> resourcesByKind,
		Regex regexToMatch,
		ResourceDefinition resource,
		ResourcePropertyMetadata refProp)
	{
		if (!resource.Spec.TryGetValue(refProp.Property, out var specRef))
		{
			return;
		}

		// Each reference of the kind's candidates is checked against base and suffixed names.
		var references = new ResourceProperty(refProp.Property, specRef).GetReferences();
		var changed = false;
		foreach (var reference in references)
		{
			if (reference.Name != null &&
				refProp.ReferenceKind != null &&
				resourcesByKind.TryGetValue(refProp.ReferenceKind, out var candidates))
			{
				var match = regexToMatch.Match(reference.Name);
				if (match.Success)
				{
					var baseName = match.Groups["base"].Value;

					var existsBaseName = candidates.Any(r => string.Equals(r.Name, baseName, StringComparison.OrdinalIgnoreCase));
					var existsWithSuffix = candidates.Any(r => string.Equals(r.Name, reference.Name, StringComparison.OrdinalIgnoreCase));

					// Example: reference "Orders_2" with a resource named "Orders" of that kind
					// and none named "Orders_2" becomes "Orders". If both exist, it is kept as is.
					if (existsBaseName && !existsWithSuffix)
					{
						var baseDef = candidates.First(r =>
							string.Equals(r.Name, baseName, StringComparison.OrdinalIgnoreCase));

						reference.Name = baseName;
						// The key is taken from the first candidate with the base name.
						reference.Key = baseDef.Key;

						changed = true;
					}
				}
			}
		}

		// The spec is rewritten only after a change, which needs at least one reference, so
		// references[0] exists.
		if (changed)
		{
			resource.Spec[refProp.Property] = refProp.IsSingleReferenceProperty
				? references[0].ToObject()
				: references.Select(r => r.ToObject()).ToList();
		}
	}

	private static void ReconcileDependencyName(
		Dictionary<string, List<ResourceDefinition>> resourcesByKind,
		Regex regexToMatch,
		ResourceDependency dependency)
	{
		// Dependencies with no name or of a kind absent from the solution are skipped.
		if (dependency.Name == null || !resourcesByKind.TryGetValue(dependency.Kind, out var candidates))
		{
			return;
		}

		var depMatch = regexToMatch.Match(dependency.Name);
		if (depMatch.Success)
		{
			var baseName = depMatch.Groups["base"].Value;
			var existsBaseName = candidates.Any(r => string.Equals(r.Name, baseName, StringComparison.OrdinalIgnoreCase));
			var existsWithSuffix = candidates.Any(r => string.Equals(r.Name, dependency.Name, StringComparison.OrdinalIgnoreCase));

			if (existsBaseName && !existsWithSuffix)
			{
				// Dependencies carry only a name here, so unlike references no key is updated.
				dependency.Name = baseName;
			}
		}
	}

	/// <summary>
	/// Validates that the exported payload contains all resources and files referenced by other resources.
	/// </summary>
	private void ValidateExportedPayload(FpsExportPayload exportedPayload)
	{
		// Misses are collected rather than thrown on the first one, so each is logged before the
		// single exception.
		var missingResources = new List<ResourceDependency>();
		var missingFiles = new List<(string resourceKey, string fileName, string kind)>();

		foreach (var resource in exportedPayload.ResourceDefinitions)
		{
			foreach (var dependency in resource.Dependencies)
			{
				// Dependencies with empty names are not checked.
				if (string.IsNullOrEmpty(dependency.Name))
				{
					continue;
				}

				// A dependency is satisfied by kind and name, ignoring case, in the payload first
				// and then the solution.
				var exists = exportedPayload.ResourceDefinitions.Any(r =>
					string.Equals(r.Kind, dependency.Kind, StringComparison.OrdinalIgnoreCase) &&
					string.Equals(r.Name, dependency.Name, StringComparison.OrdinalIgnoreCase));
				if (!exists)
				{
					exists = _solution.Resources.Any(r =>
						string.Equals(r.Kind, dependency.Kind, StringComparison.OrdinalIgnoreCase) &&
						string.Equals(r.Name, dependency.Name, StringComparison.OrdinalIgnoreCase));
				}

				if (!exists)
				{
					missingResources.Add(dependency);
					_logger.LogError("Resource {ResourceKind}:{ResourceName} has dependency on {DependencyKind}/{DependencyName} which is not present in payload or solution",
						resource.Kind, resource.Name, dependency.Kind, dependency.Name);
				}
			}

			foreach (var fileRef in resource.Files)
			{
				if (string.IsNullOrEmpty(fileRef.FileName))
				{
					continue;
				}

				// File references match by kind and name against payload definition values, not
				// their dictionary keys.
				var exists = exportedPayload.FileDefinitions.Values.Any(f =>
					string.Equals(f.Kind, fileRef.Kind, StringComparison.OrdinalIgnoreCase) &&
					string.Equals(f.Name, fileRef.FileName, StringComparison.OrdinalIgnoreCase));
				if (!exists)
				{
					exists = _solution.Files.Any(f =>
						string.Equals(f.Kind, fileRef.Kind, StringComparison.OrdinalIgnoreCase) &&
						string.Equals(f.Name, fileRef.FileName, StringComparison.OrdinalIgnoreCase));
				}

				if (!exists)
				{
					missingFiles.Add((resource.Key, fileRef.FileName, fileRef.Kind));
					_logger.LogError("Resource {ResourceKey} references file {FileName} (kind: {FileKind}) which is not present in payload or solution",
						resource.Key, fileRef.FileName, fileRef.Kind);
				}
			}
		}

		// Resources are checked before files, so when both are missing only the dependency
		// exception is thrown.
		if (missingResources.Count > 0)
		{
			var resourceDefinitions = exportedPayload.ResourceDefinitions.Union(_solution.Resources);

			// Lists each kind's available names; Distinct uses the default case-sensitive
			// comparer, so names differing only in case both remain, sorted ignoring case.
			var projectReferencedResourcesByKind = resourceDefinitions
				.GroupBy(r => r.Kind, StringComparer.OrdinalIgnoreCase)
				.ToDictionary(g => g.Key,
					g => g.Select(r => r.Name)
						.Distinct()
						.OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
						.ToList(),
					StringComparer.OrdinalIgnoreCase);

			throw new ResourceDependencyNotFoundException([.. missingResources], projectReferencedResourcesByKind);
		}

		if (missingFiles.Count > 0)
		{
			// The message lists each missing file with its kind and referencing resource key,
			// followed by the files available in the payload and the solution.
			var missingFilesMessage = string.Join(", ", missingFiles.Select(mf => $"{mf.fileName} (kind: {mf.kind}) referenced by {mf.resourceKey}"));
			throw new InvalidOperationException(
				$"Exported payload is missing file definitions: {missingFilesMessage}. " +
				$"Available files in payload: {string.Join(", ", exportedPayload.FileDefinitions.Keys)}, " +
				$"Available files in solution: {string.Join(", ", _solution.Files.Select(f => f.Name))}");
		}
	}
}
