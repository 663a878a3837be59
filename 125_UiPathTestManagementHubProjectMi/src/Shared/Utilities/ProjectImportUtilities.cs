/*
 * Bundles the services an import processor needs into a single constructor dependency. It is
 * generic over the processor type so that the injected logger uses that type as its category.
 * Every value is captured once in the constructor and exposed through get-only properties. The
 * configuration object is taken from IOptions.Value at construction rather than on each access.
 */
using AutoMapper;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.Shared.Utilities
{
    /// <summary>
    /// TProcessor only selects the logger's category; no other member depends on it.
    /// </summary>
    public class ProjectImportUtilities<TProcessor> : IProjectImportUtilities<TProcessor>
    {
        public ProjectImportUtilities(IMapper mapper,
                                      ILogger<TProcessor> logger,
                                      IOptions<ProjectMigrationConfiguration> projectMigrationConfiguration,
                                      IProjectMigrationAttachmentService projectMigrationAttachmentService,
                                      IProjectMigrationJobService projectMigrationJobService,
                                      IProjectMigrationStepLogService projectMigrationStepLogService,
                                      IMemoryCache memoryCache,
                                      IObjectMigrationLogService objectMigrationLogService,
                                      IServiceScopeFactory serviceScopeFactory)
        {
            Mapper = mapper;
            Logger = logger;
            ProjectMigrationStepLogService = projectMigrationStepLogService;
            ProjectMigrationConfiguration = projectMigrationConfiguration.Value;
            ProjectMigrationAttachmentService = projectMigrationAttachmentService;
            ProjectMigrationJobService = projectMigrationJobService;
            MemoryCache = memoryCache;
            ObjectMigrationLogService = objectMigrationLogService;
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IMapper Mapper { get; }
        public ILogger<TProcessor> Logger { get; }
        public IProjectMigrationStepLogService ProjectMigrationStepLogService { get; }
        public ProjectMigrationConfiguration ProjectMigrationConfiguration { get; }
        public IProjectMigrationAttachmentService ProjectMigrationAttachmentService { get; }
        public IProjectMigrationJobService ProjectMigrationJobService { get; }
        public IMemoryCache MemoryCache { get; }
        public IObjectMigrationLogService ObjectMigrationLogService { get; }
        /// <summary>
        /// Lets processors create their own dependency-injection scopes, as UpdateProjectProcessor
        /// does to resolve IProjectService.
        /// </summary>
        public IServiceScopeFactory ServiceScopeFactory { get; }
    }
}
