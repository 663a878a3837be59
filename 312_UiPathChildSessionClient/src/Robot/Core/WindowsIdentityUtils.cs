using System.Security.Principal;

namespace UiPath.Robot.Core
{
    /// <summary>
    /// What the current user may change on this machine.
    /// </summary>
    public static class WindowsIdentityUtils
    {
        /// <summary>
        /// The robot service's settings (server address, machine key, log level) are the
        /// machine's: only an administrator may change them.
        /// </summary>
        public static bool CanEditServiceSettings
        {
            get
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
        }
    }
}
