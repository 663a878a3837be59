/*
 * Corrects a project read from disk whose UiPath.UIAutomation.Activities dependency falls in a
 * fixed version range, replacing it with a set newer version. It records the change on the read
 * result so callers know the project was migrated. The dependency list is rebuilt and set back on
 * the project rather than edited in place.
 */
using System.Linq;
using UiPath.NuGet;
using UiPath.Project;
using UiPath.Studio.Plugin.Shared.Workflow.Project;

namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services
{
    internal class EmergencyMigrationService : IEmergencyMigrationService
    {
        public void PerformEmergencyMigration(IReadWorkflowProjectResult readResult)
        {
            TryUpdateCertificateProblemAutomation(readResult);
        }

        private void TryUpdateCertificateProblemAutomation(IReadWorkflowProjectResult readResult)
        {
            var project = readResult.Project;

            var uiAutomationDeps = project.Dependencies.FirstOrDefault(d => d.Id == "UiPath.UIAutomation.Activities");
            // A project without the dependency has nothing to correct.
            if (uiAutomationDeps?.Id == null)
            {
                return;
            }

            // Both bounds are inclusive in the range check below.
            ProjectVersion.TryParse("13.0.0", out var migrationStartBound);
            // This is the builded version
            ProjectVersion.TryParse("18.3.6864.20582", out var migrationEndBound);

            // A leading bracket marks NuGet exact-version notation. It is stripped for parsing and
            // kept for the replacement: "[15.0.0]" parses as 15.0.0, falls in range and becomes
            // "[18.3.6877.28298]".
            var usingExactVersion = uiAutomationDeps.Version.StartsWith("[");
            ProjectVersion.TryParse(usingExactVersion ?
                uiAutomationDeps.Version.Trim(new char[] { '[', ']' }) :
                uiAutomationDeps.Version, out var projectVersion);

            if (projectVersion <= migrationEndBound && projectVersion >= migrationStartBound)
            {
                // Removes the matched package by reference, so only that one entry is swapped for
                // the new package.
                var dependencies = project.Dependencies.Where(p => p != uiAutomationDeps).ToList();

                var version = usingExactVersion ? "[18.3.6877.28298]" : "18.3.6877.28298";

                dependencies.Add(new Package("UiPath.UIAutomation.Activities", version));

                project.SetDependencies(dependencies);

                readResult.MigrationReasons.Add(LocalizationResources.strings.UIAutomationEmergencyUpdate1);
                readResult.IsMigrated = true;
            }
        }
    }
}
