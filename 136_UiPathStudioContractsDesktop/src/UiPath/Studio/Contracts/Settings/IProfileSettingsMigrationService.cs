using System.Collections.Generic;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Contracts.Settings
{
    /// <summary>
    /// Carries recent documents and settings over from the other profiles into the one in use.
    /// </summary>
    public interface IProfileSettingsMigrationService
    {
        void MigrateRecentDocuments(IEnumerable<IProfile> selectableProfiles);

        void MigrateSettings(IProfile targetProfile, IEnumerable<IProfile> selectableProfiles);
    }
}
