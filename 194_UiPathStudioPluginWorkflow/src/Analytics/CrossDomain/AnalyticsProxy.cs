/*
 * Carries analytics events from one AppDomain to the provider in another. In the second domain,
 * AnalyticsSecondAppDomainProvider accepts TrackEvent calls, queues them, and a background task
 * drains the queue. Each event is packed into a serializable SerializableAnalyticsEvent and raised
 * through TrackEventRequested. In the host domain, AnalyticsCrossDomainProxy subscribes to that
 * event once it connects to the inner service, unpacks the properties and hands them to the real
 * IAnalyticsProvider. The proxy also copies the host provider's IsEnabled value into the inner
 * service when it connects.
 */
using System;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Analytics.CrossDomain
{
    internal class AnalyticsCrossDomainProxy : MarshalByRefServiceProxyBase<IAnalyticsProxy>
    {
        private readonly IAnalyticsProvider _provider;

        public AnalyticsCrossDomainProxy(IAppDomainController appDomainController, IAnalyticsProvider provider)
            : base(appDomainController)
        {
            _provider = provider;
        }

        protected override void OnAfterConnectToInnerService()
        {
            // The subscription is made after connecting and removed before disconnecting, so
            // events are forwarded only while the inner service is reachable.
            InnerService.TrackEventRequested += AnalyticsRequestRaised;
            InnerService.IsEnabled = _provider.IsEnabled;
        }

        protected override void OnBeforeDisconnectFromInnerService()
        {
            InnerService.TrackEventRequested -= AnalyticsRequestRaised;
        }

        private void AnalyticsRequestRaised(object sender, SerializableAnalyticsEvent e)
        {
            var pairs = new AnalyticsPropertiesDictionary();
            // Unpack rebuilds the properties dictionary from the key/value array that Pack
            // produced in the other domain.
            pairs.Unpack(e.SerializedProperties);

            _provider.TrackEvent(e.Event, pairs);
        }
    }

    internal class AnalyticsSecondAppDomainProvider : MarshalByRefServiceBase, IAnalyticsProvider, IAnalyticsProxy
    {
        private readonly System.Threading.CancellationTokenSource _disposeSource = new System.Threading.CancellationTokenSource();
        private readonly System.Collections.Concurrent.BlockingCollection<(AnalyticsEvents evt, AnalyticsPropertiesDictionary extraProperties)> _evtCollection
            = new System.Collections.Concurrent.BlockingCollection<(AnalyticsEvents evt, AnalyticsPropertiesDictionary extraProperties)>();

        private readonly System.Threading.Tasks.Task _unloadTask;

        public event EventHandler<SerializableAnalyticsEvent> TrackEventRequested;

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Returns true at once, without waiting for delivery. A failure to enqueue is only traced.
        /// </summary>
        public Task<bool> TrackEvent(AnalyticsEvents evt, AnalyticsPropertiesDictionary extraProperties)
        {
            try
            {
                _evtCollection.TryAdd((evt, extraProperties));
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            return Task.FromResult(true);
        }

        public AnalyticsSecondAppDomainProvider()
        {
            // The queue consumer starts with the object and runs until disposal.
            _unloadTask = Task.Run(() => ProcessQueue());
        }

        private void ProcessQueue()
        {
            try
            {
                while (!_isDisposed)
                {
                    // The timeout of -1 blocks until an item arrives. Cancelling the dispose token
                    // makes TryTake throw OperationCanceledException, which ends the loop through
                    // the catch below.
                    if (_evtCollection.TryTake(out var eventData, -1, _disposeSource.Token))
                    {
                        var serializableEvent = new SerializableAnalyticsEvent
                        {
                            Event = eventData.evt,
                            SerializedProperties = eventData.extraProperties.Pack(),
                        };

                        TrackEventRequested?.Invoke(this, serializableEvent);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                //ignore
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        /// <summary>
        /// Cancels the consumer and waits at most 50 ms for it. The task, token source and queue
        /// are disposed in a continuation, which runs only after the task has finished, so a slow
        /// consumer never touches disposed objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _disposeSource.Cancel();
            _unloadTask.Wait(50);
            _unloadTask.ContinueWith(t =>
            {
                t.Dispose();
                _disposeSource.Dispose();
                _evtCollection.Dispose();
            });
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Serializable so it can be passed by value between AppDomains. Properties are carried as a
    /// flat array, not a dictionary.
    /// </summary>
    [Serializable]
    public class SerializableAnalyticsEvent
    {
        public AnalyticsEvents Event { get; set; }

        public System.Collections.Generic.KeyValuePair<AnalyticsEventsProperties, string>[] SerializedProperties { get; set; }
    }
}
