namespace UiPath.Studio.Contracts.Profile
{
    /// <summary>
    /// Whether a profile is the full test automation one (StudioPro), which gets the test case, data variation,
    /// coverage and mocking features.
    /// </summary>
    public static class StudioProProfileExtensions
    {
        public const string StudioPro = nameof(AppProfile.StudioPro);

        public static bool IsStudioPro(this IProfile profile) => profile?.ProfileKey == StudioPro;
    }
}
