/*
 * Holds four lower-case string keys: hwnd, pid, error and info.
 */
namespace UiPath.Shared.Activities.Business
{
    internal static class UiAutomationProviderKeys
    {
        public const string Hwnd = "hwnd";
        public const string Pid = "pid";
        public const string Error = "error";
        public const string Info = "info";
    }
}
