/*
 * Reads the cookies stored by WinINet for a URL, including HttpOnly ones, and returns them as one
 * raw "name=value; ..." string. InternetGetCookieEx is called twice: first to get the required
 * size, then to fill a buffer of that size. A successful read also demands file-read or
 * web-connect permission for the URI before the string is returned.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;

namespace UiPath.Studio.Plugin.TMH.Authentication.Utilities
{
    public static class CookieFetcher
    {
        [SecurityCritical]
        public static string GetCookieInternal(Uri uri, bool throwIfNoCookie)
        {
            var size = 0u;
            var url = UriToString(uri);
            uint dwFlags = 8192; // NativeWebBrowserMethods.InternetCookieHttponly
            if (NativeWebBrowserMethods.InternetGetCookieEx(url, null, null, ref size, dwFlags, IntPtr.Zero))
            {
                // The reported size is raised by one before the buffer is allocated with that
                // capacity.
                size++;

                var cookieData = new StringBuilder((int)size);
                if (NativeWebBrowserMethods.InternetGetCookieEx(url, null, cookieData, ref size, dwFlags, IntPtr.Zero))
                {
                    // The permission is demanded only after a successful read, so a failed demand
                    // throws instead of returning the cookies.
                    DemandWebPermission(uri);

                    return cookieData.ToString();
                }
            }

            var lastWin32Error = Marshal.GetLastWin32Error();
            // Error 259 is the only failure that returns null, and only when throwIfNoCookie is
            // false. Any other error code throws Win32Exception.
            if (throwIfNoCookie || lastWin32Error != 259)
            {
                throw new Win32Exception(lastWin32Error);
            }

            return null;
        }

        private static void DemandWebPermission(Uri uri)
        {
            var url = UriToString(uri);

            // File URIs require read access to their local path, and all other URIs require
            // connect access to the URL string.
            if (uri.IsFile)
            {
                var path = uri.LocalPath;

                var perms = new FileIOPermission(FileIOPermissionAccess.Read, path);
                perms.Demand();
            }
            else
            {
                var perms = new WebPermission(NetworkAccess.Connect, url);
                perms.Demand();
            }
        }

        private static string UriToString(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            // Relative URIs are passed on exactly as they were written.
            var url = uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString;
            return url;
        }
    }
}
