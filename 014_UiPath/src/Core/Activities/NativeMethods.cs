using System;
using System.Runtime.InteropServices;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// The Win32 calls that the activities make directly.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam,
            SendMessageTimeoutFlags flags, uint timeout, ref UIntPtr result);
    }
}
