namespace UiPath.Excel.Activities.Design
{
    /// <summary>
    /// The designers' feature flags: whether the features still behind a flag are shown. Off unless the host
    /// turns it on.
    /// </summary>
    internal static class FeatureFlagService
    {
        public static bool ShowAllFeatures { get; set; }
    }
}
