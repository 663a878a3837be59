/*
 * Contract for per-step migration logs: create and update through commands that return the stored
 * log, page through logs with a request model, delete one by command, and synchronously delete by
 * job id.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
public interface IProjectMigrationStepLogService
{
    Task<ProjectMigrationStepLogDto> CreateAsync(CreateProjectMigrationStepLog createStepLog);
    Task<ProjectMigrationStepLogDto> UpdateAsync(UpdateProjectMigrationStepLog updateStepLog);
    Task<PagingModelDto<ProjectMigrationStepLogDto>> GetAsync(ProjectMigrationStepLogRequestModel request);
    Task DeleteAsync(DeleteProjectMigrationStepLog deleteCommand);
    void DeleteAllByMigrationJobId(Guid jobId);
}
