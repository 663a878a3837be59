using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Workflow.ActivitiesMetadata
{
    /// <summary>
    /// The built-in workflow activities of a profile ("Business" or any other key for the
    /// development set): which ones the activities panel offers, their fixed categories, and the
    /// names, descriptions and type editors that depend on the profile's key alone. The tables
    /// themselves are <see cref="DefaultActivities"/>'s.
    /// </summary>
    public static class DefaultActivitiesMetadata
    {
        /// <summary>The overridable and the fixed-category activities of the profile.</summary>
        public static IEnumerable<Type> GetActivities(string profileKey)
        {
            return DefaultActivities.GetDefaultActivities(profileKey)
                .Concat(DefaultActivities.GetNonOverridableActivities(profileKey));
        }

        public static bool TryGetPathForClassName(string className, out string categoryPath)
        {
            return DefaultActivities.TryGetPathForClassName(className, out categoryPath);
        }

        /// <summary>Registers the attribute table that depends on the profile's key only.</summary>
        public static void RegisterDefaultAttributes(string profileKey)
        {
            DefaultActivities.RegisterMetadataAttributes(new ProfileKeyOnly(profileKey));
        }

        /// <summary>The key of a profile, for the table parts that read nothing else.</summary>
        private sealed class ProfileKeyOnly : IProfile
        {
            public ProfileKeyOnly(string profileKey) => ProfileKey = profileKey;

            public string ProfileKey { get; }

            public bool IsAvailable => true;

            public bool GetFlag(string flagName) => false;

            public string DisplayName => ProfileKey;

            public bool IsUserSelectable => false;

            public bool GetFlag(string flagName, bool ignoreUserSettings) => false;

            public IEnumerable<string> GetValues(string key) => Enumerable.Empty<string>();
        }
    }
}
