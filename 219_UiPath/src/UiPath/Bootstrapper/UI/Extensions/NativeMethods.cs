using System;
using System.Runtime.InteropServices;

namespace UiPath.Bootstrapper.UI.Extensions
{
    /// <summary>
    /// The desktop window manager and theme calls that the main window makes to hide its caption.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("dwmapi.dll", PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DwmIsCompositionEnabled();

        [DllImport("uxtheme.dll", PreserveSig = false)]
        public static extern void SetWindowThemeAttribute(IntPtr hwnd, WINDOWTHEMEATTRIBUTETYPE attributeType, ref WTA_OPTIONS attributes, uint attributesSize);
    }
}
