namespace UiPath.DocumentProcessing.Contracts.Results
{
    /// <summary>
    /// The data extracted from one document.
    /// </summary>
    public class ExtractionResult
    {
        public ResultsDocument ResultsDocument { get; set; }
    }
}
