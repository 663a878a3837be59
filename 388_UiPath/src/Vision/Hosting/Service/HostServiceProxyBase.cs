using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using System.Threading;


namespace UiPath.Vision.Hosting.Service
{
	/// <summary>
	/// Wraps a WCF channel that is replaced automatically when it faults. A null ChannelLock marks
	/// the proxy as released, and every method checks it before locking.
	/// </summary>
	internal abstract class HostServiceProxyBase<T> : IDisposable
	{
		protected T Channel;
		protected ChannelFactory<T> ChannelFactory;
		protected string EndpointName;
		protected object ChannelLock = new object();

		private ManualResetEvent _proxyCreateLock = new ManualResetEvent(true);


		#region /* Constructors */

		internal HostServiceProxyBase(string endpointName)
		{
			this.EndpointName = endpointName;
			Initialize(DefaultBindingFactory);
		}

		internal HostServiceProxyBase(string endpointName, Func<Binding> bindingFactory)
		{
			this.EndpointName = endpointName;
			Initialize(bindingFactory);
		}

		#endregion /* Constructors */


		#region /* IDisposable */

		public void Dispose()
		{
			Release();
		}

		#endregion


		#region /* Protected members */

		/// <summary>
		/// Factory method for the proxy's pipe binding. This method is used when proxy is created
		/// without an explicit binding factory.
		/// </summary>
		/// <returns>An instance of the binding used to connect to the service</returns>
		private Binding DefaultBindingFactory()
		{
			// Streamed transfer with maximum reader quotas lets large images pass through the
			// pipe; the message size is still capped by ServiceConfig.MaxReceivedMessageSize.
			return new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
			{
				SendTimeout = ServiceConfig.CommunicationTimeout,
				ReceiveTimeout = ServiceConfig.CommunicationTimeout,
				TransferMode = TransferMode.Streamed,
				ReaderQuotas = XmlDictionaryReaderQuotas.Max,
				MaxReceivedMessageSize = ServiceConfig.MaxReceivedMessageSize,
			};
		}

		protected void Initialize(Func<Binding> bindingFactory)
		{
			EndpointAddress endpointAddress = new EndpointAddress(EndpointName);

			ChannelFactory = new ChannelFactory<T>(bindingFactory(), endpointAddress);

			CreateInnerChannel();
		}

		protected virtual void Release()
		{
			// close the communication channel
			Abort();

			// Clearing the lock first makes later fault handlers and channel creation return early
			// instead of rebuilding a channel on a closed factory.
			ChannelLock = null;

			if (_proxyCreateLock != null)
			{
				_proxyCreateLock.Dispose();
				_proxyCreateLock = null;
			}

			if (ChannelFactory != null)
			{
				ChannelFactory.Close();
				ChannelFactory = null;
			}
		}

		protected void CreateInnerChannel()
		{
			// exit if we've been disposed of
			if (ChannelLock == null)
			{
				return;
			}

			lock (ChannelLock)
			{
				// The new channel is subscribed to Faulted so that a broken pipe triggers a
				// rebuild through Channel_Faulted.
				Channel = ChannelFactory.CreateChannel();
				((ICommunicationObject)Channel).Faulted += Channel_Faulted;
			}
		}

		/// <summary>
		/// Runs on the thread that raised the fault. The faulted channel is aborted and replaced
		/// while the channel lock is held, and the reset event is set again even if creation
		/// throws.
		/// </summary>
		protected void Channel_Faulted(object sender, EventArgs e)
		{
			// exit if we've been disposed of
			if (ChannelLock == null)
			{
				return;
			}

			lock (ChannelLock)
			{
				try
				{
					// make everyone wait for a new channel to be created
					_proxyCreateLock.Reset();

					// abort the faulted communication
					Abort();

					// create a new channel
					CreateInnerChannel();
				}
				finally
				{
					// allow waiters to use the channel
					_proxyCreateLock.Set();
				}
			}
		}

		protected void Abort()
		{
			if (ChannelLock == null)
			{
				return;
			}

			lock (ChannelLock)
			{
				try
				{
					var communicationObject = (ICommunicationObject)Channel;
					if (communicationObject != null)
					{
						// The handler is removed before aborting so that aborting cannot cause
						// another rebuild.
						communicationObject.Faulted -= Channel_Faulted;

						communicationObject.Abort();
					}
				}
				catch
				{
				}
			}
		}

		#endregion /* Protected members */
	}
}
