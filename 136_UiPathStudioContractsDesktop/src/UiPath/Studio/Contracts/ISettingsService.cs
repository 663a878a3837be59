namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Keeps the user's settings objects, one per type.
    /// </summary>
    public interface ISettingsService
    {
        /// <summary>
        /// The stored object of this type, or null when none was stored.
        /// </summary>
        T GetSettingObject<T>() where T : class;

        void SetSettingObject<T>(T value) where T : class;

        /// <summary>
        /// The stored object of this type under the key (null: the type's own entry), or null.
        /// </summary>
        T GetSettingObject<T>(string key) where T : class;

        void SetSettingObject<T>(T value, string key) where T : class;

        /// <summary>Raised after a setting object was written.</summary>
        event System.EventHandler SettingsChanged;

        /// <summary>Raised after the settings file was put back to its defaults.</summary>
        event System.EventHandler SettingsFileReset;
    }
}

namespace UiPath.Studio.Contracts
{
    public static class SettingsServiceExtensions
    {
        /// <summary>The settings object kept for the profile (under its key).</summary>
        public static T GetSettingObject<T>(this ISettingsService settingsService, Profile.IProfile profile) where T : class
            => settingsService.GetSettingObject<T>(profile.ProfileKey);

        public static void SetSettingObject<T>(this ISettingsService settingsService, T value, Profile.IProfile profile) where T : class
            => settingsService.SetSettingObject(value, profile.ProfileKey);

        /// <summary>Changes the settings object (a new one when none is kept) and keeps it.</summary>
        public static void SetInSettingObject<T>(this ISettingsService settingsService, System.Action<T> change) where T : class, new()
        {
            var settings = settingsService.GetSettingObject<T>() ?? new T();
            change(settings);
            settingsService.SetSettingObject(settings);
        }
    }
}
