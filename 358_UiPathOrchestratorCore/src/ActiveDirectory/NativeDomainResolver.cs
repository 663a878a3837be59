/*
 * Declares the Netapi32 interop for locating a domain controller. DsGetDcName returns a pointer to
 * a buffer allocated by the API, whose layout DomainControllerInfo mirrors for marshalling, and
 * that buffer must be released with NetApiBufferFree once it has been read. ERROR_SUCCESS is the
 * return code of a successful call.
 */
using System;
using System.Runtime.InteropServices;
using UiPath.Orchestrator.Core.DirectoryService;

namespace UiPath.Orchestrator.Core.ActiveDirectory
{
    /// <summary>
    /// Resolves the active directory domain name to NETBIOS name.
    /// </summary>
    public partial class NativeDomainResolver : IDomainResolver
    {
        private const int ERROR_SUCCESS = 0;

        public NativeDomainResolver()
        {
        }

        [DllImport("Netapi32.dll", EntryPoint = "DsGetDcNameW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private static extern int DsGetDcName([In] string computerName, [In] string domainName, [In] IntPtr domainGuid, [In] string siteName, [In] DSGETDCNAME_FLAGS flags, out IntPtr domainControllerInfo);

        [DllImport("Netapi32.dll", EntryPoint = "NetApiBufferFree")]
        private static extern int NetApiBufferFree([In] IntPtr buffer);

        /// <summary>
        /// The uint backing type lets DS_RETURN_FLAT_NAME use the top bit 0x80000000, which does
        /// not fit a positive signed int; members are combined with | to pass several options at
        /// once.
        /// </summary>
        [Flags]
        private enum DSGETDCNAME_FLAGS : uint
        {
            DS_FORCE_REDISCOVERY = 0x00000001,
            DS_DIRECTORY_SERVICE_REQUIRED = 0x00000010,
            DS_DIRECTORY_SERVICE_PREFERRED = 0x00000020,
            DS_GC_SERVER_REQUIRED = 0x00000040,
            DS_PDC_REQUIRED = 0x00000080,
            DS_BACKGROUND_ONLY = 0x00000100,
            DS_IP_REQUIRED = 0x00000200,
            DS_KDC_REQUIRED = 0x00000400,
            DS_TIMESERV_REQUIRED = 0x00000800,
            DS_WRITABLE_REQUIRED = 0x00001000,
            DS_GOOD_TIMESERV_PREFERRED = 0x00002000,
            DS_AVOID_SELF = 0x00004000,
            DS_ONLY_LDAP_NEEDED = 0x00008000,
            DS_IS_FLAT_NAME = 0x00010000,
            DS_IS_DNS_NAME = 0x00020000,
            DS_RETURN_DNS_NAME = 0x40000000,
            DS_RETURN_FLAT_NAME = 0x80000000
        }

        /// <summary>
        /// Sequential layout maps each field, in order, to the native structure's offsets, so
        /// reordering, removing or retyping a field corrupts every field after it when marshalled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DomainControllerInfo
        {
            public string DomainControllerName;
            public string DomainControllerAddress;
            public int DomainControllerAddressType;
            public Guid DomainGuid;
            public string DomainName;
            public string DnsForestName;
            public int Flags;
            public string DcSiteName;
            public string ClientSiteName;
        }
    }
}
