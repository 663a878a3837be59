/*
 * Declares parameter operations scoped to an owning object, which is identified by ObjectType and
 * Guid: paged search, lookup, create, update, and single, bulk or per-object deletion.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services
{
    public interface IParameterService
    {
        Task<PagingModel<ParameterDto>> GetAllByObjectIdAsync(ObjectType objectType, Guid objectId, PagingSortingSearchRequestModel requestModel);
        /// <summary>
        /// A lookup needs the parameter id together with the owner's type and id.
        /// </summary>
        Task<ParameterDto> GetByIdObjectIdAsync(Guid id, ObjectType objectType, Guid objectId);
        Task<ParameterDto> CreateAsync(CreateParameter createParameter);
        Task DeleteAsync(DeleteParameter deleteParameter);
        /// <summary>
        /// Bulk deletion returns a BulkDeleteResponseDto, while the single DeleteAsync returns
        /// nothing.
        /// </summary>
        Task<BulkDeleteResponseDto> BulkDeleteAsync(BulkDeleteRequestDto bulkDeleteRequestDto, ObjectType objectType, Guid objectId);

        Task UpdateAsync(UpdateParameter updateParameter);

        Task DeleteAllByObjectIdAsync(Guid objectId);
    }
}
