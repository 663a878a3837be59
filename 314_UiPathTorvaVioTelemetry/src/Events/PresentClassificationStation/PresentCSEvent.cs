/*
 * Describes one presentation of the classification station as the event
 * DocUnderstanding.PresentClassificationStation in the default container. It carries the
 * classification counts in and out, the page count, whether an exception was reported, and the
 * elapsed milliseconds.
 */
using TelemetryClient.Contracts.Model;

namespace UiPath.TorvaVio.Telemetry.Events.PresentClassificationStation
{
    class PresentCSEvent : TelemetryEvent
    {
        /// <summary>
        /// The assignment order differs from the argument order, but each parameter still goes to
        /// its own property.
        /// </summary>
        public PresentCSEvent(int classificationInCount, int classificationOutCount, int pageCount, bool isReportException, long runMilliseconds)
            : base("DocUnderstanding.PresentClassificationStation", TelemetryConstants.DefaultContainer)
        {
            ClassificationInCount = classificationInCount;
            ClassificationOutCount = classificationOutCount;
            PageCount = pageCount;
            RunMilliseconds = runMilliseconds;
            IsReportException = isReportException;
        }
        
        public int ClassificationInCount { get; }
        
        public int ClassificationOutCount { get; }
        
        public int PageCount { get; }
        
        public bool IsReportException { get; }
        
        public long RunMilliseconds { get; }
    }
}
