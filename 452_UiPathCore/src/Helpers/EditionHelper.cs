/*
 * Reports Community edition only when the configured Edition equals "Community", compared
 * case-sensitively.
 */
namespace UiPath.Core.Helpers
{
    public static class EditionHelper
    {
        public static bool IsCommunityEdition => ConfigurationReader.Edition == "Community";
    }
}
