/*
 * Declares per-project settings operations: read, create, update, delete with a correlation id,
 * and NewObjKey, which returns a string for a project id.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services
{
    public interface IProjectSettingsService
    {
        Task<ProjectSettingsDto> GetForProjectIdAsync(Guid projectId);
        Task<ProjectSettingsDto> CreateProjectSetting(CreateProjectSettings command);
        Task UpdateProjectSettingsAsync(UpdateProjectSetting updateProjectSettings);
        Task<string> NewObjKey(Guid projectId);

        Task DeleteProjectSettings(Guid projectId, Guid correlationId);
    }
}
