/*
 * Wraps a WCF ChannelFactory over an unsecured named-pipe binding, creates the channel when
 * constructed, and replaces it on its own whenever it faults. Subclasses call through the
 * protected Channel, and ChannelLock serialises creating, aborting and replacing it. Disposing
 * once calls Release, which aborts the channel, disposes the event and closes the factory.
 */
using System;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Channels;
using UiPath.TorvaVio.OutOfProcessUi.Common;

namespace UiPath.TorvaVio.OutOfProcessUi.Common.Client
{
    internal abstract class ServiceProxyBase<T> : IDisposable
    {
        /// <summary>
        /// Swapped for a new instance after each fault, so callers should read it afresh on every
        /// call.
        /// </summary>
        protected T Channel;

        protected object ChannelLock = new object();
        private ChannelFactory<T> _channelFactory;
        private readonly string _endpointName;
        /// <summary>
        /// Starts signalled, is reset while a faulted channel is being replaced, and is set again
        /// in a finally block.
        /// </summary>
        private ManualResetEvent _proxyCreateLock = new ManualResetEvent(true);


        internal ServiceProxyBase(string endpointName)
        {
            _endpointName = endpointName;

            // Timeouts are TimeSpan.MaxValue and the message limit is int.MaxValue, so no call is
            // cut off by time or payload size.
            Func<Binding> factory = () => new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                ReceiveTimeout = ServiceConfig.CommunicationTimeout,
                SendTimeout = ServiceConfig.CommunicationTimeout,
                MaxReceivedMessageSize = ServiceConfig.MaxReceivedMessageSize
            };

            Initialize(factory);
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

        /// <summary>
        /// Each new channel gets the Faulted handler, so it will in turn be replaced if it faults.
        /// </summary>
        protected void CreateInnerChannel()
        {
            lock (ChannelLock)
            {
                Channel = _channelFactory.CreateChannel();
                ((ICommunicationObject)Channel).Faulted += Channel_Faulted;
            }
        }

        /// <summary>
        /// The lock is re-entrant, so the nested locks in Abort and CreateInnerChannel on this
        /// thread do not block.
        /// </summary>
        protected void Channel_Faulted(object sender, EventArgs e)
        {
            lock (ChannelLock)
            {
                try
                {
                    _proxyCreateLock.Reset();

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
               var communicationObject  = (ICommunicationObject) Channel;
                if (communicationObject == null)
                {
                    return;
                }

                // The handler is detached first so the aborted channel no longer calls back into
                // this proxy.
                communicationObject.Faulted -= Channel_Faulted;
                communicationObject.Abort();
            }
        }

        private bool _disposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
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
