/*
 * Contract for the log of individually migrated objects: create one entry from
 * CreateObjectMigrationLog, read entries as a page or as a count through request models, delete
 * one by command, or delete by job id. DeleteAllByMigrationJobId alone is synchronous.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
public interface IObjectMigrationLogService
{
    Task<ObjectMigrationLogDto> CreateAsync(CreateObjectMigrationLog objectMigrationLog);
    Task<PagingModelDto<ObjectMigrationLogDto>> GetAsync(ObjectMigrationLogRequestModel request);
    Task<ObjectMigrationLogCountDto> GetCountAsync(ObjectMigrationLogCountRequestModel request);
    Task DeleteAsync(DeleteObjectMigrationLog deleteCommand);
    void DeleteAllByMigrationJobId(Guid jobId);
}
