/*
 * Summarises a data extraction scope run as the event DocUnderstanding.RunDataExtractionScope in
 * the default container. It carries the extractor, page and taxonomy field counts, the run time,
 * RunExtractorMetrics for each extractor, TaxonomyFieldMetrics for each field type, and a
 * format-value exception text. The caller supplies the counts and arrays; none of them is computed
 * here.
 */
using TelemetryClient.Contracts.Model;

namespace UiPath.TorvaVio.Telemetry.Events
{
    class RunDataExtractionScopeEvent : TelemetryEvent
    {
        public RunDataExtractionScopeEvent(int extractorsCount, 
                                             int pageCount, 
                                             int taxonomyFieldCount, 
                                             long runMilliseconds, 
                                             RunExtractorMetrics[] runExtractorMetrics, 
                                             DataExtractionScope.TaxonomyFieldMetrics[] taxonomyFieldMetrics, 
                                             string formatValueException) 
            : base("DocUnderstanding.RunDataExtractionScope", TelemetryConstants.DefaultContainer)
        {
            ExtractorsCount = extractorsCount;
            PageCount = pageCount;
            TaxonomyFieldCount = taxonomyFieldCount;
            RunMilliseconds = runMilliseconds;
            RunExtractorMetrics = runExtractorMetrics;
            TaxonomyFieldMetrics = taxonomyFieldMetrics;
            FormatValueException = formatValueException;
        }

        public int ExtractorsCount { get; }
        
        public int PageCount { get; }
        
        public int TaxonomyFieldCount { get; }
        
        public RunExtractorMetrics[] RunExtractorMetrics { get; }
        
        public DataExtractionScope.TaxonomyFieldMetrics[] TaxonomyFieldMetrics { get; }
        
        public long RunMilliseconds { get; }
        
        /// <summary>
        /// Unlike the other properties, this one has a public setter, so the exception text can be
        /// filled in or replaced after the event is built.
        /// </summary>
        public string FormatValueException { get; set; }
    }
}
