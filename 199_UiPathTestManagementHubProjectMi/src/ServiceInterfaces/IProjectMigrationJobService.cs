/*
 * Contract for migration jobs: create and update them through commands, page through them with a
 * request model, and fetch one by id. It also lists the jobs due to run and those due to purge,
 * both chosen by the implementation without arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

public interface IProjectMigrationJobService
{
    Task<ProjectMigrationJobDto> CreateJobAsync(CreateProjectMigrationJob request);
    Task<ProjectMigrationJobDto> UpdateJobAsync(UpdateProjectMigrationJob request);
    Task<PagingModelDto<ProjectMigrationJobDto>> GetAsync(ProjectMigrationJobRequestModel request);
    Task<IEnumerable<ProjectMigrationJobDto>> GetAllJobsToExecuteAsync();
    Task<ProjectMigrationJobDto> GetByIdAsync(Guid jobId);
    Task<IEnumerable<ProjectMigrationJobDto>> GetAllJobsToPurgeAsync();
}
