/*
 * Declares asynchronous operations on custom field values: single lookups, paged and filtered
 * paged queries, creation, two update forms, and deletes either by value id or by owning object
 * id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Services
{
    public interface ICustomFieldValueService
    {
        Task<CustomFieldValueDto> GetByIdAsync(Guid id);
        Task DeleteAsync(Guid id);
        Task<CustomFieldValueDto> UpdateAsync(UpdateCustomFieldValue update);
        /// <summary>
        /// This UpdateAsync overload is chosen by command type; it takes a command keyed by name
        /// and object id instead of the value's own id.
        /// </summary>
        Task<CustomFieldValueDto> UpdateAsync(UpdateCustomFieldValueByNameAndObjectId update);
        Task<PagingModel<CustomFieldValueDto>> GetAsync(CustomFieldValueRequestModel request);
        Task<PagingModel<CustomFieldValueDto>> GetFilteredAsync(CustomFieldValueFilteredRequestModel request);
        Task<IEnumerable<CustomFieldValueDto>> GetCustomFieldValues(Guid sourceId);
        Task<CustomFieldValueDto> CreateAsync(CreateCustomFieldValue create);
        Task DeleteAllByObjectIdAsync(Guid id);
        /// <summary>
        /// trackModificationForObject defaults to false when omitted, and the method returns no
        /// DTO.
        /// </summary>
        Task CreateCustomFieldsAsync(CreateCustomFields createCommand, bool trackModificationForObject = false);
    }
}
