/*
 * Declares one asynchronous operation that takes a create-label command and returns the resulting
 * object label DTO.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface IObjectLabelSharedService
{
    Task<ObjectLabelDto> CreateAsync(CreateObjectLabel command);
}
