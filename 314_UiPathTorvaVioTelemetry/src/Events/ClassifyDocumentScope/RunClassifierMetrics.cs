/*
 * Holds the figures for one classifier (class name, page count, document type count, requested
 * type count and run time) as an element of the array in RunClassifyDocumentScopeEvent. It is an
 * immutable value object, not an event itself.
 */
namespace UiPath.TorvaVio.Telemetry.Events.ClassifyDocumentScope
{
    class RunClassifierMetrics
    {
        public RunClassifierMetrics(string className, int pageCount, int docTypeCount, int requestedDocTypeCount, long runMilliseconds)
        {
            ClassifierClassName = className;
            PageCount = pageCount;
            DocumentTypeCount = docTypeCount;
            RequestedDocTypeCount = requestedDocTypeCount;
            RunMilliseconds = runMilliseconds;
        }
        
        public string ClassifierClassName { get; }
        
        public int PageCount { get; }
        
        public int DocumentTypeCount { get; }
        
        public int RequestedDocTypeCount { get; }
        
        public long RunMilliseconds { get; }
    }
}
