/*
 * Describes one form extractor run as the event DocUnderstanding.RunFormExtractor in the default
 * container. It carries the class name, endpoint, edition, matched page count, average handwritten
 * field count and signature field count, all fixed at construction.
 */
using TelemetryClient.Contracts.Model;

namespace UiPath.TorvaVio.Telemetry.Events.FormExtractor
{
    class FormExtractorEvent : TelemetryEvent
    {
        /// <summary>
        /// The endpoint is stored exactly as it is passed in. AverageHandwrittenFieldCount is a
        /// double so that fractional averages such as 3.5 are kept; the other counts are whole
        /// numbers.
        /// </summary>
        public FormExtractorEvent(string className, 
                                             string endpoint,
                                             int matchPageCount,
                                             string edition,
                                             double averageHandwrittenFieldCount,
                                             int signatureFieldCount) 
            : base("DocUnderstanding.RunFormExtractor", TelemetryConstants.DefaultContainer)
        {
            ClassName = className;
            Endpoint = endpoint;
            MatchPageCount = matchPageCount;
            Edition = edition;
            AverageHandwrittenFieldCount = averageHandwrittenFieldCount;
            SignatureFieldCount = signatureFieldCount;
        }

        public string ClassName { get; }
        
        public string Endpoint { get; }

        public int MatchPageCount { get; }
        
        public string Edition { get; }
        
        public double AverageHandwrittenFieldCount { get; }
        
        public int SignatureFieldCount { get; }
    }
}
