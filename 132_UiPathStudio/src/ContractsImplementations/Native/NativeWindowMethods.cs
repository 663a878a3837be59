using System.Runtime.InteropServices;
using UiPath.Studio.Contracts.WinApi;

namespace UiPath.Studio.Core.ContractsImplementations.Native
{
    /// <summary>
    /// The window calls of the operating system that the studio's processes make on each other's behalf.
    /// </summary>
    public sealed class NativeWindowMethods : INativeWindowMethods
    {
        /// <summary>
        /// Lets the given process bring its own window to the front (Windows refuses a process that isn't the
        /// foreground one otherwise).
        /// </summary>
        public bool AllowSetForegroundWindow(int processId) => NativeAllowSetForegroundWindow(processId);

        [DllImport("user32.dll", EntryPoint = "AllowSetForegroundWindow", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool NativeAllowSetForegroundWindow(int processId);
    }
}
