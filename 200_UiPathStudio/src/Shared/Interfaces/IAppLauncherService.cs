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
        /// <summary>Starts the file (with <paramref name="openAsFolder"/>, opens the folder in the file manager).</summary>
        void LaunchProcess(string fileName, bool useShellExecute = true, string arguments = null, bool openAsFolder = false);

        /// <summary>Starts the program in the working folder with the arguments.</summary>
        void LaunchApplication(string fileName, string workingDirectory, string arguments);
    }
}
