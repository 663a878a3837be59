/*
 * Holds the repair executable's file name, which the IPC factory uses as its app name.
 */
namespace UiPath.Studio.WebServiceRepair.Shared
{
    public static class WebServiceRepairUtils
    {
        public static string GetAppName() => "UiPath.Studio.WebServiceRepair.exe";
    }
}
