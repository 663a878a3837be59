/*
 * Declares label operations on objects, extending IObjectLabelSharedService. It covers lookups by
 * label id, by object id, or by object plus project and name. Searches return either label names
 * or paged label DTOs, and labels are added and removed singly, in groups or in bulk across object
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.TestManagement.Services
{
    public interface IObjectLabelService : IObjectLabelSharedService
    {
        Task<ObjectLabelDto> GetByIdAsync(Guid objectLabelId);
        /// <summary>
        /// This GetFilteredAsync overload returns label names for a project and search token; the
        /// next overload returns paged ObjectLabelDto records instead.
        /// </summary>
        Task<IList<string>> GetFilteredAsync(Guid projectId, string searchToken);
        Task<PagingModel<ObjectLabelDto>> GetFilteredAsync(ObjectLabelsRequestModel requestModel);
        Task CreateMultipleLabelsForObjectAsync(CreateMultipleObjectLabels command);
        Task DeleteAsync(DeleteObjectLabel command);
        /// <summary>
        /// Unlike the other deletes here, this one takes a correlationId alongside the object id.
        /// </summary>
        Task DeleteAllByObjectIdAsync(Guid objectId, Guid correlationId);
        Task<IEnumerable<ObjectLabelDto>> GetLabelsByObjectIdAsync(Guid objectId);
        Task<ObjectLabelDto> GetLabelByObjectIdAndName(Guid objectId, Guid projectId, string name);
        Task<IEnumerable<string>> GetLabelsByObjectIdsAsync(IEnumerable<Guid> objectIds, string searchToken);
        Task AddLabelsForObjectIdsAsync(BulkAddLabels command);
        Task RemoveLabelsForObjectIdsAsync(BulkRemoveLabels command);
        Task<PagingModel<string>> GetAllLabelsFiltered(ObjectLabelsRequestModel requestModel);
    }
}
