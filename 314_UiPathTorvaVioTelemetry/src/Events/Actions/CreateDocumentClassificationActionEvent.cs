/*
 * Records the creation of one classification action as a telemetry event named
 * DocUnderstanding.CreateDocumentClassificationAction in the default container. It carries the
 * classification count, page count and run time.
 */
using TelemetryClient.Contracts.Model;

namespace UiPath.TorvaVio.Telemetry.Events.Actions
{
    class CreateDocumentClassificationActionEvent : TelemetryEvent
    {
        /// <summary>
        /// The properties are get-only, so an instance cannot change after it is built.
        /// </summary>
        public CreateDocumentClassificationActionEvent(int classificationCount, int pageCount, long runMilliseconds)
            : base("DocUnderstanding.CreateDocumentClassificationAction", TelemetryConstants.DefaultContainer)
        {
            ClassificationCount = classificationCount;
            PageCount = pageCount;
            RunMilliseconds = runMilliseconds;
        }
        
        public int ClassificationCount { get; }
        
        public int PageCount { get; }
        
        public long RunMilliseconds { get; }
    }
}
