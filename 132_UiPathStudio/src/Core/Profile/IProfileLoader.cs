using System.Collections.Generic;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Core.Profile
{
    public interface IProfileLoader
    {
        IEnumerable<IProfile> LoadProfiles();
        /// <summary>
        /// Returns the key last stored with SaveActiveProfileKey.
        /// </summary>
        string LoadActiveProfileKey();
        /// <summary>
        /// Saves the active profile accros studio instances
        /// </summary>
        void SaveActiveProfileKey(string activeProfileKey);
    }
}
