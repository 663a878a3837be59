using System;
using System.Runtime.InteropServices;

namespace UiPath.Common.Helpers
{
    /// <summary>
    /// Logs an account on through the Windows logon API to prove its password and rights.
    /// </summary>
    public class WindowsLogon
    {
        private const int LogonInteractive = 2;
        private const int LogonBatch = 4;
        private const int LogonProviderDefault = 0;

        private readonly string _userName;
        private readonly string _domain;
        private readonly string _password;

        /// <param name="userName">"user", "DOMAIN\user", ".\user" or "user@domain"</param>
        public WindowsLogon(string userName, string password)
        {
            var separatorIndex = userName.IndexOf('\\');
            _domain = separatorIndex >= 0 ? userName.Substring(0, separatorIndex) : null;
            _userName = separatorIndex >= 0 ? userName.Substring(separatorIndex + 1) : userName;
            _password = password;
        }

        /// <returns>the logon token, or <see cref="IntPtr.Zero"/> with the Win32 error code</returns>
        public IntPtr GetInteractiveLogonHandle(out int errorCode) => Logon(LogonInteractive, out errorCode);

        /// <returns>the logon token, or <see cref="IntPtr.Zero"/> with the Win32 error code</returns>
        public IntPtr GetBatchLogonHandle(out int errorCode) => Logon(LogonBatch, out errorCode);

        public void CloseLogonHandle(IntPtr handle)
        {
            CloseHandle(handle);
        }

        private IntPtr Logon(int logonType, out int errorCode)
        {
            if (LogonUser(_userName, _domain, _password, logonType, LogonProviderDefault, out var token))
            {
                errorCode = 0;
                return token;
            }

            errorCode = Marshal.GetLastWin32Error();
            return IntPtr.Zero;
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
