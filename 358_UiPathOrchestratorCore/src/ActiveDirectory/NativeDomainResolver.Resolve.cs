using System;
using System.Runtime.InteropServices;

namespace UiPath.Orchestrator.Core.ActiveDirectory
{
    public partial class NativeDomainResolver
    {
        /// <summary>
        /// The NetBIOS name of the domain, as a domain controller of it reports it; null when no
        /// domain controller answers. Windows only (the domain controller locator of Netapi32).
        /// </summary>
        public string Resolve(string name)
        {
            var result = DsGetDcName(null, name, IntPtr.Zero, null, DSGETDCNAME_FLAGS.DS_DIRECTORY_SERVICE_REQUIRED | DSGETDCNAME_FLAGS.DS_RETURN_FLAT_NAME, out var buffer);
            if (result != ERROR_SUCCESS)
            {
                return null;
            }

            try
            {
                var info = new DomainControllerInfo();
                Marshal.PtrToStructure(buffer, info);
                return info.DomainName;
            }
            finally
            {
                NetApiBufferFree(buffer);
            }
        }
    }
}
