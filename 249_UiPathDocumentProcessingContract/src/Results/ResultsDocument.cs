namespace UiPath.DocumentProcessing.Contracts.Results
{
    /// <summary>
    /// The extracted fields of a document, each identified by its FieldId.
    /// </summary>
    public class ResultsDocument
    {
        public ResultsDataPoint[] Fields { get; set; }
    }
}
