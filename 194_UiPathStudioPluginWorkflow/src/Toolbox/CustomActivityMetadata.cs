using System.Activities.Statements;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared.RegistrationContract;
using strings = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings;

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

        /// <summary>
        /// The built-in activities that the profiles name differently (Assign is "save for later" and
        /// Sequence is "group" for the Business key) are found in search under the other profile's
        /// name too.
        /// </summary>
        public static void RegisterSynonyms(IActivitySynonymService activitySynonymService, string profileKey)
        {
            var isBusiness = profileKey == "Business";
            activitySynonymService.RegisterSynonyms(typeof(Assign), new[] { isBusiness ? strings.AssignDisplayName : strings.SaveForLaterDisplayName });
            activitySynonymService.RegisterSynonyms(typeof(Sequence), new[] { isBusiness ? strings.SequenceDisplayName : strings.GroupDisplayName });
        }
    }
}
