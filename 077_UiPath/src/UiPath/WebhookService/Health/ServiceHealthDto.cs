/*
 * Keeps service-wide health figures since the object was created: last times and running totals
 * for received, processed and failed events. They serialize to JSON in a fixed property order.
 * Counters rise through Interlocked, so concurrent increments are not lost, while the timestamps
 * are plain property writes.
 */
using System;
using System.Threading;
using Newtonsoft.Json;

namespace UiPath.WebhookService.Health
{
    /// <summary>
    /// OptOut serializes all public members, including the read-only totals, unless marked ignored.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class ServiceHealthDto : IServiceHealth
    {
        #region Telemetry
        [JsonProperty(Order = 1)]
        public DateTime LastServiceStart { get; private set; }
        [JsonProperty(Order = 2)]
        public DateTime LastReceivedEventTime { get; private set; }
        [JsonProperty(Order = 3)]
        public DateTime LastProcessedEventTime { get; private set; }
        [JsonProperty(Order = 4)]
        public DateTime LastFailedEventTime { get; private set; }
        /// <summary>
        /// Backing fields exist because Interlocked.Increment needs a ref to a field, not a
        /// property.
        /// </summary>
        private long _totalReceivedFromStart;
        [JsonProperty(Order = 5)]
        public long TotalReceivedEvents => _totalReceivedFromStart;
        private long _totalProcessedFromStart;
        [JsonProperty(Order = 6)]
        public long TotalProcessedEvents => _totalProcessedFromStart;
        private long _totalFailedFromStart;
        
        [JsonProperty(Order = 7)]
        public long TotalFailedEvents => _totalFailedFromStart;
        #endregion

        public ServiceHealthDto()
        {
            LastServiceStart = DateTime.UtcNow;
        }

        public void RecordEventReceived()
        {
            LastReceivedEventTime = DateTime.UtcNow;
            Interlocked.Increment(ref _totalReceivedFromStart);
        }

        public void RecordEventProcessed(bool success)
        {
            // Success and failure update separate figures: one true call and one false call leave
            // TotalProcessedEvents and TotalFailedEvents at 1 each.
            if (success)
            {
                LastProcessedEventTime = DateTime.UtcNow;
                Interlocked.Increment(ref _totalProcessedFromStart);
                return;
            }

            LastFailedEventTime = DateTime.UtcNow;
            Interlocked.Increment(ref _totalFailedFromStart);
        }
    }
}
