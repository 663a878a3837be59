namespace UiPath.Studio.Shared.Interfaces
{
    /// <summary>
    /// Starts programs and opens addresses with the program the system has for them.
    /// </summary>
    public interface IAppLauncherService
    {
        /// <summary>
        /// Starts the file or address; with <paramref name="useShellExecute"/> the system picks the
        /// program (a web address opens in the browser).
        /// </summary>
        void LaunchProcess(string fileName, bool useShellExecute = true, string arguments = null);
    }
}
