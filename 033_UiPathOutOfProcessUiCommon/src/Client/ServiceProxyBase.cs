/*
 * Keeps a WCF client channel of contract T open over a named pipe with no transport security, and
 * replaces it whenever it faults. The constructor builds the binding from the ServiceConfig
 * timeouts and size limit. Initialize creates the channel factory and the first channel.
 * Channel_Faulted then aborts the dead channel and creates a fresh one, and every swap of the
 * shared Channel field happens while holding ChannelLock. Dispose tears everything down once,
 * through Release.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Binding = System.ServiceModel.Channels.Binding;

namespace UiPath.OutOfProcessUi.Common.Client
{
    public abstract class ServiceProxyBase<T> : IDisposable
    {
        /// <summary>
        /// Guards every read-and-swap of Channel. The Monitor lock is reentrant, so Channel_Faulted
        /// can call Abort and CreateInnerChannel, which lock it again, without deadlocking.
        /// </summary>
        protected object ChannelLock = new object();

        protected T Channel;

        private ChannelFactory<T> _channelFactory;

        private readonly string _endpointName;

        /// <summary>
        /// Starts signalled. Channel_Faulted resets it while a replacement channel is being built
        /// and sets it again in a finally block, even if the rebuild throws.
        /// </summary>
        private ManualResetEvent _proxyCreateLock = new ManualResetEvent(true);

        private bool _disposed;

        internal ServiceProxyBase(string endpointName)
        {
            _endpointName = endpointName;

            // Passed as a delegate so that Initialize builds the binding itself when it creates
            // the factory.
            Func<Binding> factory = () => new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                ReceiveTimeout = ServiceConfig.CommunicationTimeout,
                SendTimeout = ServiceConfig.CommunicationTimeout,
                MaxReceivedMessageSize = ServiceConfig.MaxReceivedMessageSize,
            };

            Initialize(factory);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Initialize(Func<Binding> bindingFactory)
        {
            var endpointAddress = new EndpointAddress(_endpointName);
            _channelFactory = new ChannelFactory<T>(bindingFactory(), endpointAddress);
            CreateInnerChannel();
        }

        protected void Release()
        {
            Abort();
            // Abort must run before the lock object is cleared, because Abort locks on
            // ChannelLock.
            ChannelLock = null;

            if (_proxyCreateLock != null)
            {
                _proxyCreateLock.Dispose();
                _proxyCreateLock = null;
            }

            if (_channelFactory != null)
            {
                _channelFactory.Close();
                _channelFactory = null;
            }
        }

        protected void CreateInnerChannel()
        {
            lock (ChannelLock)
            {
                // Each new channel subscribes to its own Faulted event, so a later fault on this
                // channel triggers another rebuild.
                Channel = _channelFactory.CreateChannel();
                ((ICommunicationObject)Channel).Faulted += Channel_Faulted;
            }
        }

        protected void Channel_Faulted(object sender, EventArgs e)
        {
            lock (ChannelLock)
            {
                try
                {
                    _proxyCreateLock.Reset();
                    // Abort unhooks the handler before aborting, so the old channel cannot raise
                    // Channel_Faulted again during the swap.
                    Abort();
                    CreateInnerChannel();
                }
                finally
                {
                    _proxyCreateLock.Set();
                }
            }
        }

        protected void Abort()
        {
            lock (ChannelLock)
            {
                var communicationObject = Channel as ICommunicationObject;
                if (communicationObject == null)
                {
                    return;
                }

                communicationObject.Faulted -= Channel_Faulted;
                communicationObject.Abort();
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls no-ops. When disposing is false, Release is skipped and
            // only the flag is set.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                Release();
            }

            _disposed = true;
        }
    }
}
