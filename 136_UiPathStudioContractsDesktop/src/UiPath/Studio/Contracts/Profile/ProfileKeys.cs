namespace UiPath.Studio.Contracts.Profile
{
    public static class ProfileKeys
    {
        public const string Console = "Console";

        public const string Development = "Development";

        /// <summary>Whether the profile is the development one.</summary>
        public static bool IsDevelop(this IProfile profile) => profile?.ProfileKey == Development;

        /// <summary>Whether the profile is the command-line one, which has no user interface.</summary>
        public static bool IsConsole(IProfile profile) => profile?.ProfileKey == Console;

        /// <summary>Whether the profile is the full test automation one.</summary>
        public static bool IsStudioPro(IProfile profile) => profile.IsStudioPro();

        /// <summary>Whether the profile opens test automation projects: the full test automation one or the development one.</summary>
        public static bool IsStudioProCompatibile(IProfile profile) => IsStudioPro(profile) || IsDevelop(profile);

        /// <summary>The project profile of the studio profile: Business for the business profile, else (a null key too) Development.</summary>
        public static UiPath.Project.ProjectData.ProjectProfile ToProjectProfile(string profileKey)
            => profileKey == ProfileConstants.Business
                ? UiPath.Project.ProjectData.ProjectProfile.Business
                : UiPath.Project.ProjectData.ProjectProfile.Development;
    }
}
