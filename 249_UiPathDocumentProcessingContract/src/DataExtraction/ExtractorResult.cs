using UiPath.DocumentProcessing.Contracts.Results;

namespace UiPath.DocumentProcessing.Contracts.DataExtraction
{
    /// <summary>
    /// What one extractor found: its data points and an optional payload of its own that is kept
    /// with the extraction results.
    /// </summary>
    public class ExtractorResult
    {
        public ExtractorResult()
        {
        }

        public ExtractorResult(ResultsDataPoint[] dataPoints)
        {
            DataPoints = dataPoints;
        }

        public ExtractorResult(ResultsDataPoint[] dataPoints, string payload)
            : this(dataPoints)
        {
            Payload = payload;
        }

        public ResultsDataPoint[] DataPoints { get; set; }
        public string Payload { get; set; }
    }
}
