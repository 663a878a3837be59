/*
 * Fulfils the profile settings migration contract with empty methods, so asking to migrate recent
 * documents or settings between profiles does nothing.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Settings;

namespace UiPath.Studio.CommandLine.NoOpImplementations
{
    public class ProfileSettingsMigrationService : IProfileSettingsMigrationService
    {
        public void MigrateRecentDocuments(IEnumerable<IProfile> selectableProfiles)
        {
        }

        public void MigrateSettings(IProfile targetProfile, IEnumerable<IProfile> selectableProfiles)
        {
        }
    }
}
