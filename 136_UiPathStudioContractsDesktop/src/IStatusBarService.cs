namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// An item shown in the studio's status bar; told when it is added and removed.
    /// </summary>
    public interface IStatusBarItem
    {
        void OnItemRegistered();

        void OnItemUnregistered();
    }

    public interface IStatusBarService
    {
        /// <summary>Adds the item under the key; items show in the order they are registered.</summary>
        void RegisterStatusBarItem(IStatusBarItem item, string key);

        /// <summary>Shows the text as the studio's current status (null or empty: none).</summary>
        void SetStatus(string status);
    }
}
