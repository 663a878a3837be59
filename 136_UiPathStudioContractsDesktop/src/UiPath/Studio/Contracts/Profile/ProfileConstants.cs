namespace UiPath.Studio.Contracts.Profile
{
    /// <summary>The keys of the studio's profiles.</summary>
    public static class ProfileConstants
    {
        public const string Business = "Business";

        public const string Development = "Development";

        public const string StudioPro = "StudioPro";
    }

    public static class ProfileKeyExtensions
    {
        extension(IProfile profile)
        {
            /// <summary>The name shown for the profile: its key.</summary>
            public string DisplayName => profile?.ProfileKey;
        }

        public static bool IsBusiness(this IProfile profile) => profile?.ProfileKey == ProfileConstants.Business;
    }
}
