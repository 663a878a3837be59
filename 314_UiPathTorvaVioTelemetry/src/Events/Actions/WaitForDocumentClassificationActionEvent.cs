/*
 * Reports the end of waiting on a classification action: classification counts in and out, page
 * count, run time, and one flag for each outcome, such as exception reporting, file removal and
 * each kind of download. The constructor copies its twelve arguments into get-only properties
 * under the name DocUnderstanding.WaitForDocumentClassificationAction in the default container.
 */
using TelemetryClient.Contracts.Model;

namespace UiPath.TorvaVio.Telemetry.Events.Actions
{
    class WaitForDocumentClassificationActionEvent : TelemetryEvent
    {
        /// <summary>
        /// All eight booleans are positional and share one type, so a call site that swaps two of
        /// them still compiles; keep the caller's argument order aligned with this list.
        /// </summary>
        public WaitForDocumentClassificationActionEvent(int classificationInCount, int classificationOutCount, int pageCount,
            bool exceptionReported, bool filesRemoved, bool originalFileDownloaded, bool textDownloaded,
            bool domDownloaded, bool taxonomyDownloaded, bool inputResultsDownloaded, bool outputResultsDownloaded,
            long runMilliseconds) : base("DocUnderstanding.WaitForDocumentClassificationAction", TelemetryConstants.DefaultContainer)
        {
            ClassificationInCount = classificationInCount;
            ClassificationOutCount = classificationOutCount;
            PageCount = pageCount;
            ExceptionReported = exceptionReported;
            FilesRemoved = filesRemoved;
            OriginalFileDownloaded = originalFileDownloaded;
            TextDownloaded = textDownloaded;
            DomDownloaded = domDownloaded;
            TaxonomyDownloaded = taxonomyDownloaded;
            InputResultsDownloaded = inputResultsDownloaded;
            OutputResultsDownloaded = outputResultsDownloaded;
            RunMilliseconds = runMilliseconds;
        }
        
        /// <summary>
        /// The in and out counts are stored independently; nothing here relates one to the other.
        /// </summary>
        public int ClassificationInCount { get; }
        
        public int ClassificationOutCount { get; }
        
        public int PageCount { get; }

        public bool ExceptionReported { get; }

        public bool FilesRemoved { get; }

        public bool OriginalFileDownloaded { get; }

        public bool TextDownloaded { get; }

        public bool DomDownloaded { get; }

        public bool TaxonomyDownloaded { get; }

        public bool InputResultsDownloaded { get; }

        public bool OutputResultsDownloaded { get; }

        public long RunMilliseconds { get; }
    }
}
