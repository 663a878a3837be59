/*
 * Contract for loading one user as a UserDto by Guid, asynchronously.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Services
{
    public interface IUserAuthQueryService
    {
        Task<UserDto> GetUserByIdAsync(Guid userId);
    }
}
