/*
 * Declares how object filters are read, assigned and deleted. A lookup is keyed by both object id
 * and FilterType, an assign command returns the resulting ObjectFilterDto, and deletion takes a
 * command.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Services
{
    public interface IObjectFilterService
    {
        Task<ObjectFilterDto> GetByObjectIdAndFilterTypeAsync(Guid objectId, FilterType filterType);
        Task<ObjectFilterDto> AssignObjectFilterAsync(AssignObjectFilter command);
        Task DeleteAsync(DeleteObjectFilter deleteObjectFilterCmd);
    }
}
