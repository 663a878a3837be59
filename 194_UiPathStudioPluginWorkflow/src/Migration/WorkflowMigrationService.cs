/*
 * Moves the recent-activities and favorite-activities XML files from their legacy locations to the
 * current ones, using the base class's MigrateFile over an abstracted file system. Any failure is
 * written to the trace and swallowed, so migration never stops the caller.
 */
using System;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Migration;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Migration;

namespace UiPath.Studio.Plugin.Workflow.Migration
{
    public class WorkflowMigrationService : MigrationService
    {
        private readonly ILegacyPathConstants _legacyPathConstants;
        private readonly IPathConstants _pathConstants;

        public WorkflowMigrationService(ILegacyPathConstants legacyPathConstants, IPathConstants pathConstants, IFileSystem fileSystem) : base(fileSystem)
        {
            _legacyPathConstants = legacyPathConstants;
            _pathConstants = pathConstants;
        }

        /// <summary>
        /// Migration here consists only of the resource move in TryMigrateResources.
        /// </summary>
        public override void Migrate()
        {
            TryMigrateResources();
        }

        public void TryMigrateResources()
        {
            // The two moves share one try block, so if the recent-activities move throws, the
            // favorites move is skipped for that run.
            try
            {
                MigrateFile(_legacyPathConstants.RecentActivitiesXml, _pathConstants.RecentActivitiesXml);
                MigrateFile(_legacyPathConstants.FavoriteActivitiesXml, _pathConstants.FavoriteActivitiesXml);
            }
            catch (Exception e)
            {
                // The exception is traced rather than rethrown.
                e.Trace($"Failed to migrate resource: {e}");
            }
        }
    }
}
