/*
 * Hosts OutOfProcessUiService over named pipes at an address derived from this process id, with a
 * metadata exchange endpoint beside it. Start opens the host and then creates a named mutex built
 * from the same id; Stop closes both and does nothing for parts Start never created.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using UiPath.OutOfProcessUi.Common;
using UiPath.OutOfProcessUi.Common.Interface;
using UiPath.OutOfProcessUi.Common.Server;

namespace UiPath.OutOfProcessUi.Host.WCF
{
    public static class ServiceCtrl
    {
        private static ServiceHost s_serviceHost;
        private static Mutex s_mutexSync;

        public static void Start()
        {
            var processID = Process.GetCurrentProcess().Id;

            string endPointAddress = ServiceConfig.GetServiceHostEndPointAddress(typeof(IOutOfProcessUiService), processID);

            s_serviceHost = CreateServiceHost(typeof(IOutOfProcessUiService),
                typeof(OutOfProcessUiService),
                endPointAddress);

            s_serviceHost.Open();

            // Created unowned and only after Open succeeds, so a mutex under this name exists only
            // once the host is open.
            s_mutexSync = new Mutex(false, ServiceConfig.GetSyncMutexName(processID));
        }

        public static void Stop()
        {
            s_serviceHost?.Close();
            s_mutexSync?.Close();
        }

        private static ServiceHost CreateServiceHost(Type contractType, Type implementationType,
            string endPointAddress)
        {
            ServiceHost serviceHost = new ServiceHost(implementationType);          

            NetNamedPipeBinding binding = new NetNamedPipeBinding(
                NetNamedPipeSecurityMode.None)
            {
                MaxBufferSize = int.MaxValue,
                ReceiveTimeout = ServiceConfig.CommunicationTimeout,
                SendTimeout = ServiceConfig.CommunicationTimeout,
                MaxReceivedMessageSize = ServiceConfig.MaxReceivedMessageSize
            };

            serviceHost.AddServiceEndpoint(contractType, binding, endPointAddress);


            // A ServiceMetadataBehavior is needed for the mex endpoint below to publish the
            // contract's metadata.
            ServiceMetadataBehavior behavior =
                serviceHost.Description.Behaviors.Find<ServiceMetadataBehavior>() ??
                new ServiceMetadataBehavior();
            serviceHost.Description.Behaviors.Add(behavior);

            // The metadata endpoint sits at the service address plus "/mex", over the MEX named
            // pipe binding.
            serviceHost.AddServiceEndpoint(
                "IMetadataExchange",
                MetadataExchangeBindings.CreateMexNamedPipeBinding(),
                endPointAddress + "/mex"
                );

            return serviceHost;
        }
    }
}
