using System.Collections.Generic;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Core.Profile
{
    /// <summary>
    /// Manages the set of profiles and which one is active.
    /// </summary>
    public interface IProfileConfigurationService
    {
        /// <summary>
        /// Activates an existing profile based on its key
        /// </summary>
        /// <param name="profileKey"></param>
        /// <param name="saveActiveProfile"></param>
        IProfile ActivateProfile(string profileKey, bool saveActiveProfile);

        void SaveActiveProfile(string profileKey);

        /// <summary>
        /// Gets all the profiles that can be selected
        /// </summary>
        IEnumerable<IProfile> SelectableProfiles { get; }

        /// <summary>
        /// Gets all the available profiles
        /// </summary>
        IEnumerable<IProfile> AvailableProfiles { get; }

        void LoadProfiles();

        /// <summary>
        /// Returns the profile key stored in settings.
        /// </summary>
        string GetProfileFromSettings();
    }

}
