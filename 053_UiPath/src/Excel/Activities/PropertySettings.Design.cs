using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// The Excel package's project settings as the studio keeps them at design time: under the
    /// package's key, then the section and the property. The design package hands in the studio's
    /// settings service; with none, no setting is found.
    /// </summary>
    internal static class PropertySettings
    {
        public const string SettingsPrefix = "UiPath.Excel.Activities";

        internal static IDesignSettingsService DesignSettings { get; set; }

        public static bool TryGetDesignTimePropertyValue<T>(string key, out T value)
        {
            value = default;
            return DesignSettings != null && DesignSettings.TryGetValue(key, out value);
        }
    }
}
