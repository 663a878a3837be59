/*
 * Builds one page of resource search results from two sources: resources declared in the loaded
 * solution, paged by name, and resources from the resource catalog, paged by the catalog's own
 * cursor. The request's page size is a shared budget: the source queried first spends part of it
 * and the second gets the remainder. Catalog items are grouped by folder, and the next and
 * previous cursors carry both a solution name bound and a catalog cursor, serialized as Base64.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ResourceBuilder.Clients.ResourceCatalog;
using UiPath.ResourceBuilder.Clients.ResourceCatalog.Models;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Helpers;
using UiPath.ResourceBuilder.Models.Internal;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.Solutions.Core.Extensions;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class ResourcesSearchRequestHandler : IRequestHandler<ResourcesSearchRequest, ResourceSearchResult>
{
    private readonly IResourceCatalogClientProxy _resourceCatalogReader;

    public ResourcesSearchRequestHandler(IResourceCatalogClientProxy resourceCatalogReader)
    {
        _resourceCatalogReader = resourceCatalogReader;
    }

    /// <summary>
    /// Forward paging reads the solution first and the catalog second, and backward paging reverses
    /// that order. For example, a page size of 10 with 4 matching solution resources leaves
    /// PageSize at 6 for the catalog call. PageSize is written back onto the request object itself.
    /// </summary>
    public async Task<ResourceSearchResult> HandleAsync(ResourcesSearchRequest request, CancellationToken cancellationToken = default)
    {
        SolutionResources? solutionResources;
        FolderEntityModelCursorPaginationResultDto? availableResources;
        if (request.Cursor?.PageDirection == InternalPageDirection.Previous)
        {
            // reverse search order to get the resources in the correct order
            availableResources = string.IsNullOrEmpty(request.Cursor.ResourceCatalogCursor) ? null : await GetAvailableResourcesAsync(request, cancellationToken);
            request.PageSize -= availableResources?.Items?.Count ?? 0;
            solutionResources = await GetSolutionResourcesAsync(request, cancellationToken);
        }
        else
        {
            // Once the cursor holds a catalog cursor, the solution source is skipped and the page
            // comes only from the catalog.
            solutionResources = string.IsNullOrEmpty(request.Cursor?.ResourceCatalogCursor) ? await GetSolutionResourcesAsync(request, cancellationToken) : null;
            request.PageSize -= solutionResources?.Resources.Count ?? 0;
            availableResources = await GetAvailableResourcesAsync(request, cancellationToken);
        }
        
        return BuildSolutionResourcesResponse(request, solutionResources, availableResources);
    }
    
    /// <summary>
    /// Returns null when the budget is already spent or solution resources were not requested, and
    /// the response builder treats null as having no solution matches.
    /// </summary>
    private async Task<SolutionResources?> GetSolutionResourcesAsync(ResourcesSearchRequest request, CancellationToken cancellationToken)
    {
        if (request.PageSize <= 0 || !request.IncludeSolutionResources)
        {
            return null;
        }
        var solution = await request.Context.LoadAsync(cancellationToken);
        // Keeps resources with no project key, or whose project key differs from the requested
        // one, so a project-bound resource is dropped when the request has no project key. Kind,
        // types and search term match case-insensitively, and a null Types list means no type
        // filter.
        var resources = solution.Resources.Where(x => !x.ProjectKey.HasValue || (request.ProjectKey.HasValue && x.ProjectKey.Value != request.ProjectKey.Value))
                                          .Where(x => string.Equals(x.Kind, request.Kind, StringComparison.OrdinalIgnoreCase))
                                          .Where(x => request.Types== null ||
                                                                       request.Types.Contains(x.Type, StringComparer.OrdinalIgnoreCase))
                                          .Where(x => string.IsNullOrEmpty(request.SearchTerm) ||
                                                                       x.Name.Contains(request.SearchTerm, StringComparison.OrdinalIgnoreCase));
        // Keyset paging on name: backward takes names strictly below the cursor name in descending
        // order, so Take picks the nearest ones, and forward takes names strictly above it in
        // ascending order. For example, with names A to E, cursor D, backward paging and page size
        // 2, Take gives C, B, and the reversal below restores B, C.
        resources = request.Cursor?.PageDirection == InternalPageDirection.Previous
            ? resources.Where(x => string.IsNullOrEmpty(request.Cursor.Name) || string.Compare(x.Name, request.Cursor.Name, StringComparison.OrdinalIgnoreCase) < 0)
                       .OrderByDescending(x => x.Name) : resources.Where(x => string.IsNullOrEmpty(request.Cursor?.Name) || string.Compare(x.Name, request.Cursor.Name, StringComparison.OrdinalIgnoreCase) > 0).OrderBy(x => x.Name);
        var resourceInfo = resources.Take(request.PageSize).ToList(); //get the page size
        if (request.Cursor?.PageDirection is InternalPageDirection.Previous)
        {
            resourceInfo.Reverse();
        }
        // Only solution folders whose fully qualified name is referenced by a resource on this
        // page are returned.
        var folderRefs = resourceInfo.SelectMany(r => r.Folders)
                                     .Select(x => x.FullyQualifiedName).Distinct().ToList(); //select folders ref
        return new SolutionResources()
        {
            Resources = resourceInfo, //select page size items
            Folders = solution.Folders.Where(folder => folderRefs.Contains(folder.FullyQualifiedName)).ToList() //get the folders from the solution file that contain our resourceinfo
        };
    }
    
    /// <summary>
    /// Types are mapped to catalog subtypes and unmapped ones are dropped, while a null Types list
    /// sends no subtype filter. A DisconnectedException yields null, so the page can still hold
    /// solution results without the catalog.
    /// </summary>
    private async Task<FolderEntityModelCursorPaginationResultDto?> GetAvailableResourcesAsync(ResourcesSearchRequest request, CancellationToken cancellationToken)
    {
        if (request.PageSize <= 0)
        {
            return null;
        }

        var subtypes = request.Types?.Select(ResourceSubtypeMapper.MapSolutionToResourceSubtype)
                                     .Where(x => !string.IsNullOrEmpty(x))
                                     .Select(x => x!)
                                     .ToArray();
        FolderEntityModelCursorPaginationResultDto? availableResources;
        try
        {
            availableResources = await _resourceCatalogReader.SearchResourcesWithCursorAsync(new ResourceCatalogCursorSearchRequest(request.Kind)
            {
                EntitySubtypes = subtypes,
                SearchTerm = request.SearchTerm,
                PageCursor = request.Cursor?.ResourceCatalogCursor,
                PageSize = request.PageSize
            }, cancellationToken);
        }
        catch (DisconnectedException)
        {
            return null;
        }

        return availableResources;
    }

    private ResourceSearchResult BuildSolutionResourcesResponse(ResourcesSearchRequest request, SolutionResources? solutionResources, FolderEntityModelCursorPaginationResultDto? availableResources)
    {
        var resourceSearchResult = new ResourceSearchResult();
        // An empty result with no cursors is returned when neither source has anything, and the
        // catalog side is judged by TotalCount rather than by its items.
        if ((solutionResources == null || solutionResources.Resources.IsNullOrEmpty()) && (availableResources == null || availableResources.TotalCount == 0))
        {
            return resourceSearchResult;
        }
        if (solutionResources != null)
        {
            var foldersDictionary = solutionResources.Folders.ToDictionary(
                                                        x => x.FullyQualifiedName,
                                                        x => x,
                                                        StringComparer.OrdinalIgnoreCase);
            
            var res = solutionResources.Resources.Select(r => Mappings.Mapper.MapToSolutionResource(r, foldersDictionary));
            resourceSearchResult.SolutionResources.AddRange(res);
        }
        if (availableResources?.Items != null)
        {
            // Catalog items are bucketed by folder key, and each folder is added to
            // AvailableResources when first seen, so folders keep the order in which the catalog
            // first returned them.
            var folders = new Dictionary<Guid, FolderResources>();
            foreach (var resourceCatalogFolder in availableResources.Items)
            {
                if (!folders.TryGetValue(resourceCatalogFolder.FolderKey!.Value, out var folderResources))
                {
                    folderResources = new FolderResources()
                    {
                        Key = resourceCatalogFolder.FolderKey!.Value,
                        FullyQualifiedName = resourceCatalogFolder.FullyQualifiedName,
                        Path = resourceCatalogFolder.FolderPath
                    };
                    folders.Add(resourceCatalogFolder.FolderKey.Value, folderResources);
                    resourceSearchResult.AvailableResources.Add(folderResources);
                }
                folders[resourceCatalogFolder.FolderKey.Value].Resources.Add(Mappings.Mapper.MapToResourceInfo(resourceCatalogFolder));
            }
        }
        
        if (resourceSearchResult.SolutionResources.Count > 0)
        {
            // The previous cursor is bounded by the first solution name on this page, or carries
            // no name when the request had no cursor name or the page starts at that same name
            // again.
            resourceSearchResult.PreviousPage = ResourceSearchCursor.Previous(string.IsNullOrEmpty(request.Cursor?.Name) || request.Cursor.Name.Equals(resourceSearchResult.SolutionResources[0].Name) ? null : resourceSearchResult.SolutionResources[0].Name, null).ToBase64String();
            // The name bound is dropped only when the catalog returned items and has no further
            // page; otherwise the last solution name travels with the catalog's next cursor.
            var nextName = string.IsNullOrEmpty(availableResources?.NextPage) && availableResources?.Items?.Count > 0
                ? null
                : resourceSearchResult.SolutionResources[^1].Name;
            resourceSearchResult.NextPage = ResourceSearchCursor.Next(nextName, availableResources?.NextPage).ToBase64String();
        }
        else
        {
            // With no solution resources on the page, the next cursor keeps the incoming name only
            // while the catalog has a further page.
            resourceSearchResult.NextPage = ResourceSearchCursor.Next(!string.IsNullOrEmpty(availableResources?.NextPage) ? request.Cursor?.Name : null, availableResources?.NextPage).ToBase64String();
            // Appending an underscore makes the backward bound sort after the cursor name, so a
            // resource with exactly that name passes the strictly-less filter: Beta becomes Beta_,
            // and Compare(Beta, Beta_) is negative. This bound is used only when the catalog has
            // no previous page.
            var previous = string.IsNullOrEmpty(request.Cursor?.Name) ? null : request.Cursor.Name + "_";
            resourceSearchResult.PreviousPage = ResourceSearchCursor.Previous(string.IsNullOrEmpty(availableResources?.PreviousPage) ? previous : null, availableResources?.PreviousPage).ToBase64String();
        }

        return resourceSearchResult;
    }
    
    /// <summary>
    /// A page of solution resources together with the solution folders they reference.
    /// </summary>
    public class SolutionResources
    {
        public List<ResourceDefinition> Resources { get; set; } = new List<ResourceDefinition>();
        public List<FolderDefinition> Folders { get; set; } = new List<FolderDefinition>();
    }
}
