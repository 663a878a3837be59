/*
 * Base WCF client for the robot service's standard contract. Construction resolves an endpoint
 * through ServiceFactory and creates a channel. CheckAvailability, called before most operations,
 * reconnects, falls back to a per-user endpoint, and can launch the robot executable when the
 * service is not reachable. A channel that faults is replaced under ChannelLock, and Abort
 * detaches and discards the current one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using UiPath.Models;
using UiPath.Shared;

namespace UiPath.Models
{
    public class UiPathProxy
    {
        public delegate bool TrackEventHandler(TrackRecord trackingRecord);
        public event TrackEventHandler TrackReceived;
        public event EventHandler<InvokeCompletedArgs> JobCompleted;

        /// <summary>
        /// Current channel, replaced whenever CreateInnerChannel runs; it is null until the first
        /// successful Initialize.
        /// </summary>
        protected IUiPathRemoteContract Channel;
        protected ChannelFactory channelFactory;

        private ChannelFactory<IUiPathRemoteContract> ChannelFactory
        {
            get
            {
                return channelFactory as ChannelFactory<IUiPathRemoteContract>;
            }
        }

        private string UiRobotAppPath;

        protected string EndpointName;
        protected object ChannelLock = new object();

        /// <summary>
        /// Starts signalled; Channel_Faulted resets it for the duration of a channel rebuild.
        /// </summary>
        private ManualResetEvent ProxyRecreationLock = new ManualResetEvent(true);

        /// <summary>
        /// Calls the virtual Initialize, so a derived override runs before the derived constructor
        /// body.
        /// </summary>
        internal UiPathProxy(string endpointName)
        {
            EndpointName = endpointName;

            Initialize();
        }

        internal UiPathProxy()
        {
            UiRobotAppPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ServiceFactory.UiRobotAppName);

            Initialize();
        }

        ~UiPathProxy()
        {
            Abort();
        }

        /// <summary>
        /// localEndpoint selects the per-user named-pipe address. Failures are traced and
        /// swallowed, leaving Channel unchanged so that CheckAvailability can detect the problem.
        /// </summary>
        protected virtual void Initialize(bool localEndpoint = false)
        {
            try
            {
                var selectedEndpoint = ServiceFactory.Instance.RetrieveServiceEndpoint(localEndpoint,
                    typeof(IUiPathRemoteContract),
                    EndpointName ?? ServiceFactory.DefaultStandardClientEndpoint,
                    ServiceFactory.DefaultServiceName);

                channelFactory = new ChannelFactory<IUiPathRemoteContract>(selectedEndpoint);
                channelFactory.Credentials.Windows.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Impersonation;

                CreateInnerChannel();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        protected virtual void CreateInnerChannel(bool recreateCallback = false)
        {
            lock (ChannelLock)
            {
                Abort();

                if (recreateCallback)
                {
                    Channel = ChannelFactory.CreateChannel();
                }
                else
                {
                    Channel = ChannelFactory.CreateChannel();
                }

                (Channel as ICommunicationObject).Faulted += Channel_Faulted;
            }
        }

        protected void Channel_Faulted(object sender, EventArgs e)
        {
            // Monitor locks are re-entrant, so CreateInnerChannel (which aborts the faulted
            // channel first) can take ChannelLock again on this thread.
            lock (ChannelLock)
            {
                try
                {
                    ProxyRecreationLock.Reset();

                    CreateInnerChannel(true);
                }
                finally
                {
                    ProxyRecreationLock.Set();
                }
            }
        }

        /// <summary>
        /// Channel_Faulted is detached before aborting, so the discarded channel no longer triggers
        /// recreation. Exceptions are swallowed, and Channel still refers to the aborted object
        /// until it is replaced.
        /// </summary>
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
                    ICommunicationObject comm = (ICommunicationObject)Channel;

                    if (comm == null)
                    {
                        return;
                    }

                    comm.Faulted -= Channel_Faulted;
                    comm.Abort();
                }
                catch { }
            }
        }

        /// <summary>
        /// The service returns the job id as a string; Guid.Parse throws FormatException if that
        /// string is not a GUID.
        /// </summary>
        public virtual Guid StartJob(JobModel job)
        {
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job));
            }

            CheckAvailability();

            return Guid.Parse(Channel.StartJob(job.SerializeObjectToStream()));
        }

        /// <summary>
        /// True only when a handler exists and returns true; with several handlers, the last one's
        /// result counts.
        /// </summary>
        protected bool RaiseTrackReceivedEvent(TrackRecord record)
        {
            return TrackReceived?.Invoke(record) == true;
        }

        protected void RaiseJobCompletedEvent(InvokeCompletedArgs args)
        {
            if (JobCompleted != null)
            {
                JobCompleted(this, args);
            }
        }

        public void CancelJob(string jobId)
        {
            if (Channel != null)
            {
                Channel.CancelJob(jobId);
            }
        }

        /// <summary>
        /// Null when there is no channel or when the service returns null.
        /// </summary>
        public List<JobModel> ListJobs()
        {
            CheckAvailability();

            if (Channel != null)
            {
                var str = Channel.ListJobs();
                if (str == null)
                {
                    return null;
                }

                return JsonParser.SimpleDeserializeObject<List<JobModel>>(str);
            }

            return null;
        }

        public void RemoveJob(string jobId)
        {
            if (Channel != null)
            {
                Channel.RemoveJob(jobId);
            }
        }

        /// <summary>
        /// First makes sure a channel exists and is Opened, then pings with IsAlive(false). If that
        /// fails and the Windows service is installed, it reinitializes on the configured endpoint
        /// and throws if the service is still unreachable. Otherwise it switches to the per-user
        /// endpoint and, if that is also dead, launches UiRobot.exe and retries.
        /// </summary>
        public void CheckAvailability()
        {
            if (Channel == null)
            {
                Initialize();
            }
            else if ((Channel as ICommunicationObject).State != CommunicationState.Opened)
            {
                CreateInnerChannel(true);
            }

            if (IsAlive(false))
            {
                // all good
                return;
            }

            if (ServiceFactory.IsServiceInstalled)
            {
                Initialize();

                if (!IsAlive(false))
                {
                    throw new Exception("Could not connect to UiPath Robot Service. Make sure the service is started!");
                }
            }
            else
            {
                Initialize(true);

                if (!IsAlive(false))
                {
                    // Retry.Do tries IsAlive(true) up to 10 times, sleeping 1000 ms after each
                    // exception, so an AggregateException comes after about 10 seconds. A call
                    // that returns false without throwing ends the retries.
                    ServiceFactory.Instance.StartService();

                    // give it some time to start properly
                    Retry.Do(() => IsAlive(true), 1000, 10);
                }
            }
        }

        /// <summary>
        /// Any failure, including a null channel, is traced and returned as a JobStatus with a null
        /// CompletedResult.
        /// </summary>
        public JobStatus QueryJob(string jobId)
        {
            try
            {
                return JsonParser.DeserializeObject<JobStatus>(Channel.QueryJob(jobId));
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                
                return new JobStatus
                {
                    CompletedResult = null
                };
            }
        }

        /// <summary>
        /// On an exception, the channel is rebuilt once and pinged again. If that also fails,
        /// retrying=true rethrows the exception, while retrying=false returns false.
        /// </summary>
        public bool IsAlive(bool retrying = true)
        {
            try
            {
                return Channel.IsAlive();
            }
            catch (Exception)
            {
                try
                {
                    CreateInnerChannel(true);
                    return Channel.IsAlive();
                }
                catch
                {
                    if (retrying)
                    {
                        throw;
                    }
                }
            }

            return false;
        }
    }
}
