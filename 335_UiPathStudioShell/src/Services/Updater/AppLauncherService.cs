using System.Diagnostics;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.Studio.Shell.Services
{
    /// <summary>Starts programs, documents, links and folders for the user.</summary>
    public sealed class AppLauncherService : IAppLauncherService
    {
        public void LaunchProcess(string fileName, bool useShellExecute = true, string arguments = null, bool openAsFolder = false)
        {
            var startInfo = openAsFolder
                ? new ProcessStartInfo("explorer.exe", $"\"{fileName}\"")
                : new ProcessStartInfo(fileName) { UseShellExecute = useShellExecute, Arguments = arguments ?? string.Empty };
            Process.Start(startInfo)?.Dispose();
        }

        public void LaunchApplication(string fileName, string workingDirectory, string arguments)
        {
            Process.Start(new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false
            })?.Dispose();
        }
    }
}
