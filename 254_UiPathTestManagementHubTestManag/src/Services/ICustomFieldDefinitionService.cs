/*
 * Declares the asynchronous contract for custom field definitions. It can fetch a definition by
 * Guid, create, update and patch one (each returns a CustomFieldDefinitionDto), delete one by
 * Guid, and run a paged query that returns PagingModel results.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Services
{
    public interface ICustomFieldDefinitionService
    {
        Task<CustomFieldDefinitionDto> GetByIdAsync(Guid id);
        Task<CustomFieldDefinitionDto> CreateAsync(CreateCustomFieldDefinition create);
        Task DeleteAsync(Guid id);
        Task<CustomFieldDefinitionDto> UpdateAsync(UpdateCustomFieldDefinition update);
        Task<PagingModel<CustomFieldDefinitionDto>> GetAsync(CustomFieldDefinitionRequestModel request);
        /// <summary>
        /// Takes a Patch wrapper over the DTO type rather than a dedicated command like UpdateAsync
        /// does, and returns the resulting DTO.
        /// </summary>
        Task<CustomFieldDefinitionDto> PatchAsync(Patch<CustomFieldDefinitionDto> patch);
    }
}
