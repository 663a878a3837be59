namespace UiPath.Orchestrator.DataAccess.Common
{
    using System.Runtime.InteropServices;

    public static class GSSApiExtensions
    {
        /// <summary>
        /// Native library shipped with the .NET runtime; the name is resolved at run time, so a
        /// runtime without it fails on the first call, not at build.
        /// </summary>
        private const string NetSecurityNative = "System.Net.Security.Native";
        private const string EnsureGssApiInitializedEntryPoint = "NetSecurityNative_EnsureGssInitialized";

        [DllImport(NetSecurityNative, EntryPoint = EnsureGssApiInitializedEntryPoint)]
        private static extern int EnsureGssInitialized();

        /// <summary>
        /// The following code is used to make sure that 
        /// GSSAPI/MIT Kerberos library has been initialized.
        /// 
        /// There is a race condition during GSSAPI 
        /// initialization when operations that use Kerberos 
        /// are executed in parallel. As a workaround we should 
        /// call NetSecurityNative_EnsureGssInitialized method 
        /// before calling any Kerberos operation.
        /// 
        /// Details: https://github.com/dotnet/corefx/issues/39632
        /// </summary>
        public static void FixInitialization()
        {
            // Only Linux uses the GSSAPI/Kerberos library here, and the entry point is bound only
            // for runtime major version 6 or later; other platforms skip the call entirely.
            if (OperatingSystem.IsLinux() && System.Environment.Version.Major >= 6)
            {
                // The returned status is discarded; the call matters only for forcing
                // initialization before parallel Kerberos work starts.
                EnsureGssInitialized();
            }
        }
    }
}
