/*
 * Turns folder-scoped resources of one DTO type into solution resources for export. Both entry
 * points end the same way: they gather the distinct folder ids of the resources and map them to
 * fully qualified names through the organization unit cache. They then pass the resources and that
 * map to the subclass's AddResources. The identifier-based entry first loads the resources by key
 * and throws if any requested key is not returned. The object-based entry does no loading and
 * drops items that are not FolderEntityDto of TDto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Services.Export;

public abstract class ResourcesExportHandler<TIdentifier, TDto> : IResourcesExportHandler<TDto>
    where TIdentifier : ISolutionResource, new()
    where TDto : class
{
    private readonly IOrganizationUnitCache _organizationUnitCache;
    private readonly IFolderEntityService<TDto> _resourceService;

    protected ResourcesExportHandler(IOrganizationUnitCache organizationUnitCache,
        IFolderEntityService<TDto> resourceService)
    {
        _organizationUnitCache = organizationUnitCache;
        _resourceService = resourceService;
    }

    /// <summary>
    /// Null unless a subclass overrides it.
    /// </summary>
    public virtual Enums.Type? ExportType => null;

    /// <summary>
    /// Subclasses supply the key of a loaded resource, which ValidateKeys compares against the
    /// requested keys.
    /// </summary>
    protected abstract Func<FolderEntityDto<TDto>, Guid> GetKeySelector();

    protected abstract Task<List<ISolutionResource>> AddResources(
        IEnumerable<FolderEntityDto<TDto>> folderResources, Dictionary<long, string> foldersDict);

    public async Task<IEnumerable<ISolutionResource>> HandleAsync(
        IEnumerable<ExportableResourceIdentifier> solutionResources)
    {
        var folderResources = await GetResources(solutionResources);
        var foldersDict = await GetFolderDictionaryAsync(folderResources);

        return await AddResources(folderResources, foldersDict);
    }

    public async Task<IEnumerable<ISolutionResource>> HandleAsync(IEnumerable<object> folderResources)
    {
        // Items of any other type are skipped silently rather than rejected.
        var typedFolderResource = folderResources.OfType<FolderEntityDto<TDto>>();
        var foldersDict = await GetFolderDictionaryAsync(typedFolderResource);

        return await AddResources(typedFolderResource, foldersDict);
    }

    protected async Task<IEnumerable<FolderEntityDto<TDto>>> GetResources(
        IEnumerable<ExportableResourceIdentifier> solutionResources)
    {
        // Guid.Parse throws on a key that is not a GUID, before the service is called.
        var resourceKeys = solutionResources.Select(x => Guid.Parse(x.Key)).ToList();
        var folderResources = await _resourceService.GetListAsync(resourceKeys);

        // Validation runs before any folder lookup, so a missing key fails the whole export.
        ValidateKeys(resourceKeys, folderResources);

        return folderResources;
    }

    private async Task<Dictionary<long, string>> GetFolderDictionaryAsync(
        IEnumerable<FolderEntityDto<TDto>> resources)
    {
        // A resource in folders 3 and 5 plus another in folder 5 yields ids [3, 5] and a single
        // cache call; the result maps each id to its fully qualified name.
        return (await _organizationUnitCache.GetAsync(resources.SelectMany(a => a.FolderIds).Distinct().ToList()))
            .ToDictionary(f => f.Id, f => f.FullyQualifiedName);
    }

    private void ValidateKeys(List<Guid> resourceKeys, IEnumerable<FolderEntityDto<TDto>> folderResources)
    {
        var foundRecordKeys = folderResources.Select(GetKeySelector());
        // Except is a set difference, so duplicate requested keys collapse and extra returned
        // records are ignored; for example, requesting {A, B} and finding only {A} leaves {B} and
        // throws.
        var missingResourceKeys = resourceKeys.Except(foundRecordKeys);
        if (missingResourceKeys.Any())
        {
            // The exception names the identifier type, not which keys were missing.
            throw new NotFoundException(typeof(TIdentifier));
        }
    }
}
