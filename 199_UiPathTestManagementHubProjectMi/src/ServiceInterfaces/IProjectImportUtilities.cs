/*
 * Services an import step needs in one bundle: the export set plus the step log service, the
 * object log service and a memory cache. TProcessor types the logger, and out makes the interface
 * covariant in it.
 */
using AutoMapper;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

public interface IProjectImportUtilities<out TProcessor>
{
    IMapper Mapper { get; }
    ILogger<TProcessor> Logger { get; }
    IProjectMigrationStepLogService ProjectMigrationStepLogService { get; }
    ProjectMigrationConfiguration ProjectMigrationConfiguration { get; }
    IProjectMigrationAttachmentService ProjectMigrationAttachmentService { get; }
    IProjectMigrationJobService ProjectMigrationJobService { get; }
    IMemoryCache MemoryCache { get; }
    IObjectMigrationLogService ObjectMigrationLogService { get; }
    IServiceScopeFactory ServiceScopeFactory { get; }
}
