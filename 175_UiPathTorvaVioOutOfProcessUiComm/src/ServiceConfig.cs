/*
 * Holds the names both sides must agree on: the host executable, the mutex the host creates to
 * signal readiness, and the pipe address. The mutex and pipe address are made unique per launch by
 * a GUID.
 */
using System;

namespace UiPath.TorvaVio.OutOfProcessUi.Common
{
    internal static class ServiceConfig
    {
        public static readonly TimeSpan CommunicationTimeout = TimeSpan.MaxValue;
        public static int MaxReceivedMessageSize
        {
            get { return int.MaxValue;}
        }
        // ReSharper disable once InconsistentNaming
        private const string ServiceHostEndpointAddressPrefix = "net.pipe://localhost/UiPath.TorvaVio.OutOfProcessUi.Host.WCF/BrokerService_{0}_{1}";
        private const string SyncMutexPrefix = "UiPath.OutOfProcessUi_BrokerService_Mutex_";
    
        public const string ServiceHostProcess = "UiPath.TorvaVio.OutOfProcessUi.Host.WCF.exe";

        /// <summary>
        /// Milliseconds, so 30 seconds.
        /// </summary>
        public const int DefaultStartTimeoutMs = 30000;

        public static string GetServiceHostProcess()
        {
            return ServiceHostProcess;
        }

        public static string GetSyncMutexName(Guid processGuid)
        {
            return SyncMutexPrefix + processGuid; 
        }

        public static string GetServiceHostEndPointAddress(Type contractType, Guid processGuid)
        {
            return string.Format(ServiceHostEndpointAddressPrefix, contractType.Name, processGuid);
        }
    }
}
