using System;
using System.Globalization;

namespace UiPath.Studio
{
    /// <summary>
    /// One event of a performance log session.
    /// </summary>
    public sealed class PerformanceEntry
    {
        public string Name { get; set; }

        public string Details { get; set; }

        /// <summary>Milliseconds from the session's start.</summary>
        public double Timestamp { get; set; }

        public TimeSpan TimeOfDay { get; set; }

        public int ThreadId { get; set; }

        /// <summary>Milliseconds that an interval took; null for a single event.</summary>
        public double? Duration { get; set; }

        /// <summary>The columns of PerformanceLogSession.FormatHeader, tab separated.</summary>
        public override string ToString() => string.Join("\t",
            TimeOfDay.ToString(@"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture),
            ThreadId.ToString(CultureInfo.InvariantCulture),
            Timestamp.ToString(CultureInfo.InvariantCulture),
            Duration?.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
            Name,
            Details);
    }
}
