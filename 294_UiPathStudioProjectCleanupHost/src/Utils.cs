/*
 * Holds the host executable's file name, which the IPC factory uses as AppName.
 */
namespace UiPath.Studio.ProjectCleanup.Host
{
    internal static class Utils
    {
        public const string AppName = "UiPath.Studio.ProjectCleanup.Host.exe";
    }
}
