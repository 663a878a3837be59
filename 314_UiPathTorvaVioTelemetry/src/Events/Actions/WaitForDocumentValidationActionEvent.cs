/*
 * Reports the end of waiting on a validation action: field and page counts, run time, and nine
 * flags for exception reporting, file removal and each kind of download, including the extractors
 * payload. The twelve constructor arguments go into get-only properties under
 * DocUnderstanding.WaitForDocumentValidationAction in the default container.
 */
using TelemetryClient.Contracts.Model;

namespace UiPath.TorvaVio.Telemetry.Events.Actions
{
    class WaitForDocumentValidationActionEvent : TelemetryEvent
    {
        /// <summary>
        /// The nine booleans are positional and share one type, so a call site that swaps two still
        /// compiles; extractorsPayloadDownloaded is the last of them, just before runMilliseconds.
        /// </summary>
        public WaitForDocumentValidationActionEvent(int fieldCount, int pageCount,
            bool isExceptionReported, bool areFilesRemoved, bool originalFileDownloaded, bool textDownloaded,
            bool domDownloaded, bool taxonomyDownloaded, bool inputResultsDownloaded, bool outputResultsDownloaded, bool extractorsPayloadDownloaded,
            long runMilliseconds) : base("DocUnderstanding.WaitForDocumentValidationAction", TelemetryConstants.DefaultContainer)
        {
            FieldCount = fieldCount;
            PageCount = pageCount;
            IsExceptionReported = isExceptionReported;
            AreFilesRemoved = areFilesRemoved;
            OriginalFileDownloaded = originalFileDownloaded;
            TextDownloaded = textDownloaded;
            DomDownloaded = domDownloaded;
            TaxonomyDownloaded = taxonomyDownloaded;
            InputResultsDownloaded = inputResultsDownloaded;
            OutputResultsDownloaded = outputResultsDownloaded;
            ExtractorsPayloadDownloaded = extractorsPayloadDownloaded;
            RunMilliseconds = runMilliseconds;
        }
        
        public int FieldCount { get; }
        
        public int PageCount { get; }

        /// <summary>
        /// These two flags are named IsExceptionReported and AreFilesRemoved here, while the
        /// classification wait event names the same flags without the Is and Are prefixes.
        /// </summary>
        public bool IsExceptionReported { get; }

        public bool AreFilesRemoved { get; }
        
        public bool OriginalFileDownloaded { get; }

        public bool TextDownloaded { get; }

        public bool DomDownloaded { get; }

        public bool TaxonomyDownloaded { get; }

        public bool InputResultsDownloaded { get; }

        public bool OutputResultsDownloaded { get; }

        public bool ExtractorsPayloadDownloaded { get; }

        public long RunMilliseconds { get; }
    }
}
