/*
 * Runs the workflow migration once through a short-lived service locator. It registers the path
 * constants, file system and migration service, resolves IMigrationService, and calls Migrate; the
 * using block disposes the locator afterwards.
 */
using System.IO.Abstractions;
using UiPath.Studio.App.Configuration;
using UiPath.Studio.App.Desktop.Migration;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Migration;

namespace UiPath.Studio.Plugin.Workflow.Migration
{
    class WorkflowMigrator
    {
        public static void Migrate()
        {
            using (var servicelocator = ServiceLocator.New())
            {
                // Registration must come before ResolveType, because this locator is new and
                // empty.
                RegisterMigrationService(servicelocator);

                var migrationService = servicelocator.ResolveType<IMigrationService>();

                // An unresolved service ends the run quietly, with no migration.
                if (migrationService == null)
                    return;

                migrationService.Migrate();
            }
        }

        private static void RegisterMigrationService(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IPathConstants, PathConstants>();
            serviceLocator.RegisterType<IFileSystem, FileSystem>();
            serviceLocator.RegisterType<ILegacyPathConstants, LegacyPathConstants>();
            
            // IMigrationService is bound to WorkflowMigrationService, whose constructor needs the
            // three types registered above.
            serviceLocator.RegisterType<IMigrationService,
                WorkflowMigrationService>();
        }
    }
}
