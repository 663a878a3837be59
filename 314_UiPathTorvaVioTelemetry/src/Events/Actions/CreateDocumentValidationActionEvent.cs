/*
 * Carries the field count, page count and elapsed milliseconds for creating a validation action,
 * under the event name DocUnderstanding.CreateDocumentValidationAction and the default container;
 * the values cannot change after construction.
 */
using TelemetryClient.Contracts.Model;

namespace UiPath.TorvaVio.Telemetry.Events.Actions
{
    class CreateDocumentValidationActionEvent : TelemetryEvent
    {
        public CreateDocumentValidationActionEvent(int fieldCount, int pageCount, long runMilliseconds)
            : base("DocUnderstanding.CreateDocumentValidationAction", TelemetryConstants.DefaultContainer)
        {
            FieldCount = fieldCount;
            PageCount = pageCount;
            RunMilliseconds = runMilliseconds;
        }
        
        public int FieldCount { get; }
        
        public int PageCount { get; }
        
        public long RunMilliseconds { get; }
    }
}
