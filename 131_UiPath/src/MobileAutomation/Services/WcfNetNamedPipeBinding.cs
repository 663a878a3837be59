/*
 * Builds a named-pipe binding with raised size quotas and fixed timeouts; each call returns a new,
 * separately configured binding.
 */
using System;
using System.ServiceModel;

namespace UiPath.MobileAutomation.Services
{
    public class WcfNetNamedPipeBinding
    {
        /// <summary>
        /// 20971520 bytes is 20 × 1024 × 1024, one limit shared by message, buffer, pool, array and
        /// string quotas.
        /// </summary>
        private const int MaxQuota = 20971520;

        public static NetNamedPipeBinding Create()
        {
            // Reader depth stays capped at 15 nested XML levels even though the size quotas are
            // large.
            return new NetNamedPipeBinding
            {
                MaxReceivedMessageSize = MaxQuota,
                MaxBufferSize = MaxQuota,
                MaxBufferPoolSize = MaxQuota,
                ReceiveTimeout = TimeSpan.FromMinutes(60),
                SendTimeout = TimeSpan.FromMinutes(5),
                MaxConnections = 20,
                TransactionProtocol = TransactionProtocol.WSAtomicTransaction11,
                CloseTimeout = TimeSpan.FromMinutes(1),
                OpenTimeout = TimeSpan.FromMinutes(1),
                ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas
                {
                    MaxDepth = 15,
                    MaxArrayLength = MaxQuota,
                    MaxStringContentLength = MaxQuota
                }
            };
        }
    }
}
