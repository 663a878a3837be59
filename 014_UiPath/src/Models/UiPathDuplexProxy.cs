/*
 * WCF client for the robot service's duplex contract. It extends UiPathProxy with calls for jobs,
 * packages, settings, licenses and server connection, and implements the callback contract through
 * which the service pushes tracking records, job completion, log lines and package updates.
 * Initialize builds a DuplexChannelFactory whose InstanceContext wraps this object, so callbacks
 * arrive here. StartJob starts a keep-alive timer that pings the service every minute until
 * OnJobCompleted stops it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using System.Timers;
using UiPath.Models;
using UiPath.Shared;

namespace UiPath.Models
{
    /// <summary>
    /// Service proxy for duplex only communication
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class UiPathDuplexProxy : UiPathProxy, IUiPathRemoteDuplexCallback
    {
        private const int WCFAliveTimeout = 60000; // 60 seconds

        public event EventHandler<LogEventArgs> LogReceived;
        public event EventHandler PackagesUpdated;

        public bool SimpleDeserialization { get; set; }

        /// <summary>
        /// Field initializers run before the base constructor, so this timer already exists when
        /// the base constructor calls the overridden Initialize. AutoReset keeps its default, so
        /// the timer fires repeatedly while enabled.
        /// </summary>
        private Timer KeepAlive = new Timer(WCFAliveTimeout);

        /// <summary>
        /// Typed view of the base channelFactory; it is null until Initialize has created the
        /// duplex factory.
        /// </summary>
        private DuplexChannelFactory<IUiPathRemoteDuplexContract> DuplexChannelFactory
        {
            get
            {
                return channelFactory as DuplexChannelFactory<IUiPathRemoteDuplexContract>;
            }
        }

        /// <summary>
        /// Both constructors run the base constructor, which calls Initialize and so connects at
        /// once.
        /// </summary>
        internal UiPathDuplexProxy(string endpointName)
          : base(endpointName)
        {
        }

        internal UiPathDuplexProxy()
        {
        }

        ~UiPathDuplexProxy()
        {
            Abort();
        }

        /// <summary>
        /// Unlike the base version, errors from the endpoint lookup propagate to the caller. The
        /// Impersonation level lets the service act as the calling Windows user.
        /// </summary>
        protected override void Initialize(bool localEndpoint = false)
        {
            ServiceEndpoint selectedEndpoint = ServiceFactory.Instance.RetrieveServiceEndpoint(localEndpoint, typeof(IUiPathRemoteDuplexContract), EndpointName ?? ServiceFactory.DefaultDuplexClientEndpoint, ServiceFactory.DefaultServiceName);

            channelFactory = new DuplexChannelFactory<IUiPathRemoteDuplexContract>(new InstanceContext(this),
                selectedEndpoint.Binding, selectedEndpoint.Address);

            channelFactory.Endpoint.Name = selectedEndpoint.Name;
            channelFactory.Credentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Impersonation;

            CreateInnerChannel();

            KeepAlive.Elapsed += KeepAlive_Elapsed;
        }

        /// <summary>
        /// Ping only: a failure is ignored here, and a faulted channel is rebuilt through the
        /// Faulted handler.
        /// </summary>
        private void KeepAlive_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                Channel?.IsAlive();
            }
            catch { }
        }

        /// <summary>
        /// When recreateCallback is set, the channel gets a fresh InstanceContext around this
        /// object; otherwise the factory's own callback context is used. The old channel is aborted
        /// first, under ChannelLock.
        /// </summary>
        protected override void CreateInnerChannel(bool recreateCallback = false)
        {
            lock (ChannelLock)
            {
                Abort();

                if (recreateCallback)
                {
                    Channel = DuplexChannelFactory.CreateChannel(new InstanceContext(this));
                }
                else
                {
                    Channel = DuplexChannelFactory.CreateChannel();
                }

                (Channel as ICommunicationObject).Faulted += Channel_Faulted;
            }
        }

        /// <summary>
        /// Returns the TrackReceived handler's answer, or false when the record cannot be
        /// deserialized.
        /// </summary>
        public bool OnTrackReceived(string serializedTrackingRecord)
        {
            try
            {
                return RaiseTrackReceivedEvent(JsonParser.DeserializeObject<TrackRecord>(serializedTrackingRecord));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }

            return false;
        }

        /// <summary>
        /// Stops the keep-alive pings, then deserializes the result and raises JobCompleted on a
        /// task, so the service's callback returns at once. If deserialization or a handler throws,
        /// the continuation raises JobCompleted again with only the inner exception as Error.
        /// </summary>
        public void OnJobCompleted(string invokeCompletedInfo)
        {
            KeepAlive.Stop();
            KeepAlive.Enabled = false;

            // receive result payload as plain string since we don't know the type it was serialized as
            // (json models must not be shared and implementations on the robot site should target complex objects)
            Task.Factory.StartNew(() =>
            {
                InvokeCompletedArgs args = null;

                if (SimpleDeserialization)
                {
                    args = JsonParser.SimpleDeserializeObject<InvokeCompletedArgs>(invokeCompletedInfo);
                }
                else
                {
                    args = JsonParser.DeserializeObject<InvokeCompletedArgs>(invokeCompletedInfo);
                }

                RaiseJobCompletedEvent(args);
            })
            .ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    RaiseJobCompletedEvent(new InvokeCompletedArgs()
                    {
                        Error = t.Exception.InnerException
                    });
                }
            });
        }

        /// <summary>
        /// The keep-alive timer starts only after the service has accepted the job and returned its
        /// id.
        /// </summary>
        public override Guid StartJob(JobModel job)
        {
            var guid = base.StartJob(job);
            KeepAlive.Start();

            return guid;
        }

        /// <summary>
        /// Does nothing when no channel exists, and skips CheckAvailability.
        /// </summary>
        public void ResumeJob(string jobId)
        {
            if (Channel != null)
            {
                (Channel as IUiPathRemoteDuplexContract).ResumeJob(jobId);
            }
        }

        /// <summary>
        /// Installs/Updates a single package
        /// </summary>
        /// <param name="packageId">Unique ID of the package to be installed</param>
        /// <param name="packageVersion">Unique version of the package to be installed</param>
        public void InstallPackage(string packageId, string packageVersion)
        {
            CheckAvailability();

            (Channel as IUiPathRemoteDuplexContract).InstallPackage(packageId, packageVersion);
        }

        public string GetAssociatedProcesses()
        {
            try
            {
                CheckAvailability();

                return (Channel as IUiPathRemoteDuplexContract).GetAssociatedProcesses();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning(ex.ToString());
            }

            return string.Empty;
        }

        public bool CanConnectToServer()
        {
            return (Channel as IUiPathRemoteDuplexContract).CanConnectToServer();
        }

        /// <summary>
        /// CheckAvailability may start the service; IsAlive(false) is then checked again, and a
        /// service that is still unreachable is reported by throwing.
        /// </summary>
        public void ConnectToServer(string jsonConnectionInfo)
        {
            CheckAvailability();

            if (!IsAlive(false))
            {
                throw new Exception("UiPath Robot Service must be started to connect to Orchestrator");
            }

            (Channel as IUiPathRemoteDuplexContract).ConnectToServer(jsonConnectionInfo);
        }

        public void DisconnectFromServer()
        {
            CheckAvailability();

            if (!IsAlive(false))
            {
                throw new Exception("UiPath Robot Service must be started to disconnect from Orchestrator");
            }

            (Channel as IUiPathRemoteDuplexContract).DisconnectFromServer();
        }

        public string GetServiceState()
        {
            CheckAvailability();

            if (!IsAlive(false))
            {
                throw new Exception("UiPath Robot Service must be started");
            }

            return (Channel as IUiPathRemoteDuplexContract).GetServiceState();
        }

        public object GetSettingValue(SettingsName settingName)
        {
            CheckAvailability();

            return (Channel as IUiPathRemoteDuplexContract).GetSettingValue(settingName);
        }

        public void SetSettingValue(SettingsName settingName, object settingValue)
        {
            CheckAvailability();

            (Channel as IUiPathRemoteDuplexContract).SetSettingValue(settingName, settingValue);
        }

        public void AcquireServerLicense(int autoReleaseProcessId)
        {
            CheckAvailability();

            (Channel as IUiPathRemoteDuplexContract).AcquireServerLicense(autoReleaseProcessId);
        }

        public void ReleaseServerLicense()
        {
            CheckAvailability();

            (Channel as IUiPathRemoteDuplexContract).ReleaseServerLicense();
        }

        /// <summary>
        /// The JSON parsing inside LogEventArgs also runs on the task, off the callback thread.
        /// </summary>
        public void OnLog(string logMessage)
        {
            if (LogReceived != null)
            {
                // dispatch the event outside of the ChannelFactory
                Task.Factory.StartNew(() => LogReceived(this, new LogEventArgs(logMessage)))
               .IgnoreExceptions();
            }
        }

        public void OnPackagesUpdated()
        {
            if (PackagesUpdated != null)
            {
                // dispatch the event outside of the ChannelFactory
                Task.Factory.StartNew(() => PackagesUpdated(this, null))
               .IgnoreExceptions();
            }
        }
    }
}
