using System.Net;

namespace UiPath.Studio.Shared.Utilities
{
    /// <summary>
    /// The TLS versions that the domain's connections must offer (on .NET Framework, older defaults leave TLS 1.2
    /// out); the versions already enabled stay.
    /// </summary>
    public static class TLSManager
    {
        public static void SetRequiredTLSVersion()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
    }
}
