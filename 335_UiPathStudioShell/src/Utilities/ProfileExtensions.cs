/*
 * Builds profile display names. The short name is the profile's display name as is, and both
 * long-name methods format it into a localized application title.
 */
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Shell.LocalizationResources;

namespace UiPath.Studio.Shell.Utilities;

public static class ProfileExtensions
{
    public static string GetShortDisplayName(this IProfile profile)
    {
        return profile.DisplayName;
    }

    public static string GetLongDisplayName(this IProfile profile, bool isCommunity)
    {
        return GetProfileLongDisplayName(profile.DisplayName, isCommunity);
    }

    public static string GetSelectProfileLongDisplayName(this IProfile profile, bool isCommunity)
    {
        return GetProfileLongDisplayName(profile.DisplayName, isCommunity);
    }

    private static string GetProfileLongDisplayName(string profileDisplayName, bool isCommunity)
    {
        // The community flag picks between the community and the standard title format, and each
        // format receives the display name as its one argument.
        return isCommunity
            ? string.Format(strings.AppTitle_CommunityStringFormat, profileDisplayName)
            : string.Format(strings.AppTitle_StringFormat, profileDisplayName);
    }
}
