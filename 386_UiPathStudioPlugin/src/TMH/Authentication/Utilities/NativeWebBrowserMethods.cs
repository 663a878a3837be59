using System;
using System.Runtime.InteropServices;
using System.Text;

namespace UiPath.Studio.Plugin.TMH.Authentication.Utilities
{
    /// <summary>
    /// The Windows internet functions that read the browser control's cookies, HttpOnly ones included.
    /// </summary>
    internal static class NativeWebBrowserMethods
    {
        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref uint size, uint flags, IntPtr reserved);
    }
}
