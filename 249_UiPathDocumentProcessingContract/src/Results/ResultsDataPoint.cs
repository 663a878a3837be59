namespace UiPath.DocumentProcessing.Contracts.Results
{
    /// <summary>
    /// One extracted field of a results document.
    /// </summary>
    public class ResultsDataPoint
    {
        public string FieldId { get; set; }
    }
}
