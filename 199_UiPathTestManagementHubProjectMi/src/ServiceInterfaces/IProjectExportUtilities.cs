/*
 * Services an export step needs, bundled so one dependency supplies them, with TProcessor setting
 * the logger's category. The out marker makes IProjectExportUtilities of a derived step type
 * assignable to that of its base.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

public interface IProjectExportUtilities<out TProcessor>
{
    IMapper Mapper { get; }
    ILogger<TProcessor> Logger { get; }
    ProjectMigrationConfiguration ProjectMigrationConfiguration { get; }    
    IProjectMigrationAttachmentService ProjectMigrationAttachmentService { get; }
    IProjectMigrationJobService ProjectMigrationJobService { get; }
    IServiceScopeFactory ServiceScopeFactory { get; }
}
