using System;

namespace UiPath.Common.Helpers
{
    public static class UsernameHelper
    {
        private const string LocalMachinePrefix = ".\\";

        /// <summary>
        /// Names the local machine in a ".\user" account, which account lookups don't accept.
        /// </summary>
        public static string GetCanonicalUserName(string userName)
        {
            return userName.StartsWith(LocalMachinePrefix, StringComparison.Ordinal)
                ? Environment.MachineName + "\\" + userName.Substring(LocalMachinePrefix.Length)
                : userName;
        }
    }
}
