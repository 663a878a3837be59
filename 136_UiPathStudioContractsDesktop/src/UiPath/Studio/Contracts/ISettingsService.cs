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
    }
}
