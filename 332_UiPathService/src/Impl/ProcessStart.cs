using System.Diagnostics;
using UiPath.Models;

namespace UiPath.Service.Impl
{
    /// <summary>
    /// Starts an executor process for a user.
    /// </summary>
    public interface IProcessStartHelper
    {
        UserIdentity Identity { get; }
        Task<Process> Start(string executable, string arguments, CancellationToken ct);
    }

    public static class Utils
    {
        /// <summary>
        /// "dotnet" runs through the host that runs this process where there is one; no shell and
        /// no window, in the application's folder.
        /// </summary>
        public static ProcessStartInfo GetDotnetProcessStartInfo(string executable, string arguments)
        {
            var fileName = executable == "dotnet"
                ? Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet"
                : executable;
            return new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
        }
    }
}
