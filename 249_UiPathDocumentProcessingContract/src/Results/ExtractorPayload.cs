namespace UiPath.DocumentProcessing.Contracts.Results
{
    /// <summary>
    /// The raw payload an extractor returned, kept under the extractor's alias.
    /// </summary>
    public class ExtractorPayload
    {
        public string Id { get; set; }
        public string Payload { get; set; }
    }
}
