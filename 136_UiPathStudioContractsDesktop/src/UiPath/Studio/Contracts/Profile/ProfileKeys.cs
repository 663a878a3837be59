namespace UiPath.Studio.Contracts.Profile
{
    public static class ProfileKeys
    {
        public const string Console = "Console";

        public const string Development = "Development";

        /// <summary>Whether the profile is the development one.</summary>
        public static bool IsDevelop(IProfile profile) => profile?.ProfileKey == Development;

        /// <summary>Whether the profile is the command-line one, which has no user interface.</summary>
        public static bool IsConsole(IProfile profile) => profile?.ProfileKey == Console;
    }
}
