using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    /// <summary>
    /// The plug-in's own designer metadata for the built-in activities: the designers that the
    /// profile's flags choose, and the designer of the business sequence type once it is loaded.
    /// </summary>
    internal static class CustomActivityMetadata
    {
        private static IProfile _profile;

        /// <summary>Registers the designer table of the profile and remembers the profile.</summary>
        public static void RegisterDefaultAttributes(IProfile profile)
        {
            _profile = profile;
            DefaultActivities.RegisterDesignerAttributes(profile);
        }

        /// <summary>
        /// Uses the profile of the last <see cref="RegisterDefaultAttributes"/>; before that, the
        /// development designers.
        /// </summary>
        public static void RegisterAttributesForCustomTypes()
        {
            DefaultActivities.RegisterAttributesForCustomTypes(_profile);
        }
    }
}
