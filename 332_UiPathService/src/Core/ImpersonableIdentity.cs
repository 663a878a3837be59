using System;
using System.Security.Principal;
using UiPath.Models;

namespace UiPath.Service.Core
{
    /// <summary>
    /// The identity a job runs under: a Windows identity where the system has one, else only the
    /// user's name (the current process user).
    /// </summary>
    public class ImpersonableIdentity : IDisposable
    {
        public ImpersonableIdentity(WindowsIdentity identity)
        {
            WindowsIdentity = identity;
            User = identity == null ? UserIdentity.Current : FromWindowsName(identity.Name);
        }

        protected ImpersonableIdentity(UserIdentity user)
        {
            User = user;
        }

        public WindowsIdentity WindowsIdentity { get; }

        public UserIdentity User { get; }

        public static ImpersonableIdentity GetCurrent() =>
            OperatingSystem.IsWindows() ? new ImpersonableIdentity(WindowsIdentity.GetCurrent()) : new ImpersonableIdentity(UserIdentity.Current);

        private static UserIdentity FromWindowsName(string name)
        {
            var parts = name.Split('\\');
            return parts.Length == 2 ? new UserIdentity(parts[0], parts[1]) : new UserIdentity(null, name);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                WindowsIdentity?.Dispose();
            }
        }
    }

    /// <summary>
    /// Tells whether a user holds a license on this machine.
    /// </summary>
    public interface ILocalLicenseService
    {
        Task<bool> HasLicense(ImpersonableIdentity identity);
    }
}
