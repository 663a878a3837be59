using System;
using System.Configuration;

namespace UiPath.Vision.Hosting
{
    /// <summary>
    /// Names shared by the client and the host: both derive them from the host's id.
    /// </summary>
    public static class ServiceConfig
    {
        private static readonly string ServiceHostEndpointAddressFormat = "net.pipe://localhost/" + typeof(ServiceConfig).Namespace + "_{0}_{1}";
        private static readonly string SyncMutexPrefix = typeof(ServiceConfig).Namespace + "_Mutex_";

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
