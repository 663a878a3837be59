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
    }
}
