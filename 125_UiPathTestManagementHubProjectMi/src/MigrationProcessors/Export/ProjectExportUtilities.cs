/*
 * Bundles the mapper, the logger, the migration configuration, the attachment and job services,
 * and the scope factory into one injectable object for export processors. The type parameter gives
 * each processor its own logger category.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class ProjectExportUtilities<TProcessor>(
    IMapper mapper,
    ILogger<TProcessor> logger,
    IOptions<ProjectMigrationConfiguration> projectMigrationConfiguration,
    IProjectMigrationAttachmentService projectMigrationAttachmentService,
    IProjectMigrationJobService projectMigrationJobService,
    IServiceScopeFactory serviceScopeFactory)
    : IProjectExportUtilities<TProcessor>
{
    public IMapper Mapper { get; } = mapper;
    public ILogger<TProcessor> Logger { get; } = logger;
    /// <summary>
    /// The options value is read once at construction, and this snapshot is what callers see
    /// afterwards.
    /// </summary>
    public ProjectMigrationConfiguration ProjectMigrationConfiguration { get; } = projectMigrationConfiguration.Value;
    public IProjectMigrationAttachmentService ProjectMigrationAttachmentService { get; } = projectMigrationAttachmentService;
    public IProjectMigrationJobService ProjectMigrationJobService { get; } = projectMigrationJobService;
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;
}
