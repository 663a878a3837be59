namespace UiPath.Orchestrator.Resources.Enums
{
    /// <summary>
    /// Setting keys that more than one reader shares.
    /// </summary>
    public static class CommonSettingsConstants
    {
        public static class MultiTenancy
        {
            public const string CleanupGracePeriodInDays = "MultiTenancy.CleanupGracePeriodInDays";
        }
    }
}
