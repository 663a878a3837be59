/*
 * Hosts the service implementation on a named-pipe endpoint whose address is derived from the
 * caller's process id, adds a metadata endpoint, and holds a mutex named from the same id while
 * running. Stop closes the host and then the mutex, and does nothing for members that were never
 * set.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Threading;
using UiPath.Vision.Hosting;
using UiPath.Vision.Hosting.Service;
using System.Xml;

namespace UiPath.Vision.Host.Service
{
    internal static class ServiceCtrl
    {
        private static ServiceHost s_serviceHost;
        private static Mutex s_sMutexSync;

        public static void Start(Type hostImplementationType, Guid processId)
        {
            var endPointAddress = ServiceConfig.GetServiceHostEndPointAddress(typeof(IHostService), processId);
            s_serviceHost = CreateServiceHost(typeof(IHostService), hostImplementationType, endPointAddress);
            s_serviceHost.Open();

            // The mutex is created without taking ownership and only after the host has opened, so
            // an Open failure leaves it uncreated.
            s_sMutexSync = new Mutex(false, ServiceConfig.GetSyncMutexName(processId));
        }

        private static ServiceHost CreateServiceHost(Type contractType, Type implementationType, string endPointAddress)
        {
            var serviceHost = new ServiceHost(implementationType);
            // Streamed transfer with maximum size limits and no buffer pooling lets large OCR
            // inputs and outputs pass without size faults.
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                MaxBufferSize = int.MaxValue,  // Allow for very large messages
                MaxReceivedMessageSize = int.MaxValue,  // Allow for very large messages
                TransferMode = TransferMode.Streamed,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,
                MaxBufferPoolSize = 0  // Never pool buffers
            };
            serviceHost.AddServiceEndpoint(contractType, binding, endPointAddress);
            // Reuses any metadata behavior that is already configured, because the mex endpoint at
            // the address plus /mex needs one.
            var metadataBehavior = serviceHost.Description.Behaviors.Find<ServiceMetadataBehavior>() ?? new ServiceMetadataBehavior();
            serviceHost.Description.Behaviors.Add(metadataBehavior);
            serviceHost.AddServiceEndpoint("IMetadataExchange", MetadataExchangeBindings.CreateMexNamedPipeBinding(), endPointAddress + "/mex");

            return serviceHost;
        }

        public static void Stop()
        {
            s_serviceHost?.Close();

            s_sMutexSync?.Close();
        }
    }
}
