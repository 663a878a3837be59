/*
 * Derives every host's endpoint address and mutex name from its Guid, so the client and the host
 * agree on them. It also holds the start and communication timeouts and the message size limit.
 */
using System;
using System.Configuration;

namespace UiPath.CVLocalServer
{
    public static class ServiceConfig
    {
        /// <summary>
        /// Filled with the contract type name and the Guid, e.g. IHostService and g give
        /// "UiPath.CV.Host.BrokerService_IHostService_g".
        /// </summary>
        private const string ServiceHostEndpointAddressPrefix = "UiPath.CV.Host.BrokerService_{0}_{1}";
        private const string SyncMutexPrefix = "UiPath.CV_BrokerService_Mutex_";

        public const string ServiceHostProcess = "UiPath.CVLocalServer.Host.exe";

        public static readonly TimeSpan CommunicationTimeout = TimeSpan.FromMinutes(10);
        internal const int DefaultStartTimeoutMs = 30000;

        public static int MaxReceivedMessageSize
        {
            get
            {
                int maxSize;
                // A missing or non-integer MaxReceivedMessageSize setting yields int.MaxValue.
                if (int.TryParse(ConfigurationManager.AppSettings["MaxReceivedMessageSize"] ?? string.Empty, out maxSize))
                {
                    return maxSize;
                }

                return int.MaxValue;
            }
        }

        public static string GetSyncMutexName(Guid processId)
        {
            // Guid.ToString() uses the hyphenated format, matching the mutex the host is polled
            // for.
            return SyncMutexPrefix + processId.ToString();
        }

        public static string GetServiceHostEndPointAddress(Type contractType, Guid processId)
        {
            return string.Format(ServiceHostEndpointAddressPrefix, contractType.Name, processId);
        }
    }
}
