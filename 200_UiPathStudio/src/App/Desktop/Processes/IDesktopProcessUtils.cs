namespace UiPath.Studio.App.Desktop.Processes
{
    /// <summary>Window operations on other desktop processes.</summary>
    public interface IDesktopProcessUtils
    {
        /// <summary>Brings the main window of the process with this id to the front.</summary>
        void BringProcessWindowToFront(int processId);
    }
}
