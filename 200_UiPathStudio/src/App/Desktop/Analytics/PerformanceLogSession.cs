/*
 * Collects timestamped entries for one named telemetry event, measured in milliseconds from the
 * last Start or Reset. AddEvent records entries from any thread into a concurrent bag.
 * TrackInterval pairs a Begin and an End entry through a disposable, and AddText appends free
 * text. Events renders a tab-separated header, then the entries sorted by timestamp, then the
 * text. Duration holds seconds once an entry is chosen to end the session.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using TelemetryClient.Contracts.Attributes;
using TelemetryClient.Contracts.Model;
using UiPath.Studio.App.Dispose;
using UiPath.Service.Api;

namespace UiPath.Studio.App.Desktop.Analytics
{
    public sealed class PerformanceLogSession : TelemetryEvent, IPerformanceLogSession
    {
        /// <summary>
        /// Replaced by a new bag on Reset instead of being cleared.
        /// </summary>
        private ConcurrentBag<PerformanceEntry> _events = new ConcurrentBag<PerformanceEntry>();
        private readonly object _sync = new object();
        private StringBuilder _text = new StringBuilder();

        public PerformanceLogSession(string name)
            : base(name, TelemetryHelpers.StudioContainerName)
        {
        }

        [TelemetryProperty]
        public string Events
        {
            get
            {
                var builder = new StringBuilder();
                builder.AppendLine(FormatHeader());
                // Entries are sorted on read because the bag keeps no insertion order.
                builder.AppendLine(string.Join(Environment.NewLine, _events.OrderBy(e => e.Timestamp).Select(e => e.ToString())));
                if (_text.Length > 0)
                {
                    builder.AppendLine(_text.ToString());
                }
                return builder.ToString();
            }
        }

        [TelemetryProperty]
        public double? Duration { get; private set; }
        /// <summary>
        /// Zero until Start or Reset runs, so earlier timestamps count from the creation of the
        /// shared TimestampSource.
        /// </summary>
        private double _startTimestamp;

        public PerformanceEntry AddEvent(
            string details = null,
            bool setDuration = false,
            [CallerMemberName] string name = "")
        {
            // Subtracting the start gives time since the session began: clock at 5000 ms and start
            // at 4200 ms gives 800.
            var timestamp = TimestampSource.Instance.GetTimestamp() - _startTimestamp;

            var entry = new PerformanceEntry()
            {
                Name = name,
                Details = details ?? string.Empty,
                Timestamp = timestamp,
                TimeOfDay = DateTime.Now.TimeOfDay,
                ThreadId = Thread.CurrentThread.ManagedThreadId
            };
            _events.Add(entry);

            if (setDuration)
            {
                UpdateDuration(entry);
            }

            return entry;
        }

        public void Start()
        {
            Reset();
            return;
        }

        public void Reset()
        {
            lock (_sync)
            {
                Duration = null;
                _startTimestamp = TimestampSource.Instance.GetTimestamp();

                _events = new ConcurrentBag<PerformanceEntry>();
                // The builder is reallocated only when it holds text.
                if (_text.Length > 0)
                {
                    _text = new StringBuilder();
                }
            }
        }

        public IDisposable TrackInterval(string details = null, [CallerMemberName] string name = "")
        {
            // The Begin entry is captured so the End entry can compute the gap: Begin at 120 ms
            // and End at 450 ms gives an End Duration of 330.
            var start = AddEvent(details, false, "Begin " + name);
            return new DisposableAction(() =>
            {
                var end = AddEvent(null, false, "End " + name);
                end.Duration = end.Timestamp - start.Timestamp;
            });
        }

        public void UpdateDuration(PerformanceEntry entry)
        {
            // Timestamps are milliseconds since start, so an entry at 2500 sets Duration to 2.5
            // seconds.
            Duration = TimeSpan.FromMilliseconds(entry.Timestamp).TotalSeconds;
        }

        public void AddText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            lock (_sync)
            {
                _text.Append(text);
            }
        }

        public static string FormatHeader() => "TimeOfDay\tThreadId\tTimestamp\tDuration\tName\tDetails";

        /// <summary>
        /// Explicit implementation exposing the base event name through the interface.
        /// </summary>
        string IPerformanceLogSession.Name => base.Name;        
    }
}
