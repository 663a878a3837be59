/*
 * Lets a WPF Window save and restore its position and size by passing its native handle to
 * WindowPlacement. The handle is zero until the native window exists, so call these after it is
 * created.
 */
using System.Windows;
using System.Windows.Interop;

namespace UiPath.Agent
{
    public static class WindowExtensions
    {
        
        public static void SetPlacement(this Window window, string placementXml, WINDOWPLACEMENT defaultPlacement)
        {
            var windowHandle = new WindowInteropHelper(window).Handle;
            WindowPlacement.SetPlacement(windowHandle, placementXml, defaultPlacement);
        }

        public static string GetPlacement(this Window window)
        {
            var windowHandle = new WindowInteropHelper(window).Handle;
            return WindowPlacement.GetPlacement(windowHandle);
        }
    }
}
