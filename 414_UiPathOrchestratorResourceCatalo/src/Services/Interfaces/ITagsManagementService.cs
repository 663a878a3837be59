/*
 * Declares the five asynchronous tag operations the controller delegates to: paged search, lookup
 * by GUID, create, update and delete, all using resource catalog client models.
 */
using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.ResourceCatalog.Dto;
using UiPath.ResourceCatalogService.Client.Models;

namespace UiPath.Orchestrator.ResourceCatalog.Services.Interfaces
{
    public interface ITagsManagementService
    {
        Task<LabelModelPaginationResult> GetListAsync(TagSearchFiltersDto filters);
        Task<LabelModel> GetByKeyAsync(Guid identifier);
        Task<LabelModel> CreateAsync(LabelModel model);
        Task UpdateAsync(LabelModel model);
        Task DeleteAsync(LabelDeleteModel model);
    }
}
