using System;
using System.Configuration;

namespace UiPath.Vision.Hosting
{
    /// <summary>
    /// Names shared by the client and the host: both derive them from the host's id.
    /// </summary>
    public static class ServiceConfig
    {
        private const string ServiceHostEndpointAddressFormat = "net.pipe://localhost/UiPath.Vision.Host_{0}_{1}";
        private const string SyncMutexPrefix = "UiPath.Vision.Host_Mutex_";

        public static readonly TimeSpan CommunicationTimeout = TimeSpan.FromMinutes(10);

        /// <summary>How long a client waits for a host it started to answer.</summary>
        public static readonly TimeSpan StartTimeout = TimeSpan.FromSeconds(30);

        /// <summary>The MaxReceivedMessageSize setting; missing or not a number gives int.MaxValue.</summary>
        public static int MaxReceivedMessageSize
        {
            get
            {
                return int.TryParse(ConfigurationManager.AppSettings["MaxReceivedMessageSize"] ?? string.Empty, out var maxSize)
                    ? maxSize
                    : int.MaxValue;
            }
        }

        public static string GetSyncMutexName(Guid processId)
        {
            return SyncMutexPrefix + processId;
        }

        public static string GetServiceHostEndPointAddress(Type contractType, Guid processId)
        {
            return string.Format(ServiceHostEndpointAddressFormat, contractType.Name, processId);
        }
    }
}
