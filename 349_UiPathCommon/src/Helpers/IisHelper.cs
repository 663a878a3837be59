using System.Linq;
using System.Net.NetworkInformation;

namespace UiPath.Common.Helpers
{
    public static class IisHelper
    {
        /// <summary>
        /// True when no TCP listener of this machine holds the port.
        /// </summary>
        public static bool IsPortAvailable(int port)
        {
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().All(endpoint => endpoint.Port != port);
        }
    }
}
