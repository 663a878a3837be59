using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace UiPath.ChildSession.Client.Helpers
{
    /// <summary>
    /// An open handle to a desktop of the current window station.
    /// </summary>
    public sealed class Desktop : IDisposable
    {
        public IntPtr Handle { get; private set; }

        private Desktop(IntPtr handle) => Handle = handle;

        /// <summary>
        /// Opens the named desktop; throws when it does not exist or access is denied.
        /// </summary>
        public static Desktop Create(string name)
        {
            var handle = Win32DesktopApi.OpenDesktop(name, 0, false, Win32DesktopApi.DESKTOP_ALL_ACCESS);
            if (handle == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error(), $"OpenDesktop {name} failed");
            return new Desktop(handle);
        }

        /// <summary>
        /// Makes this desktop the visible one that receives input.
        /// </summary>
        public void Show()
        {
            if (!Win32DesktopApi.SwitchDesktop(Handle))
                throw new Win32Exception(Marshal.GetLastWin32Error(), "SwitchDesktop failed");
        }

        public void Dispose()
        {
            if (Handle == IntPtr.Zero)
                return;
            Win32DesktopApi.CloseDesktop(Handle);
            Handle = IntPtr.Zero;
        }
    }

    internal static class Win32DesktopApi
    {
        public const uint DESKTOP_ALL_ACCESS = 0x01FF;

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenDesktop(string desktopName, uint flags, bool inherit, uint desiredAccess);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SwitchDesktop(IntPtr desktop);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetThreadDesktop(IntPtr desktop);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool CloseDesktop(IntPtr desktop);
    }
}
