namespace UiPath.DocumentProcessing.Contracts.Dom
{
    /// <summary>
    /// Where a page's words came from: recognized on images, or read from a words or document
    /// model JSON that already holds them.
    /// </summary>
    public enum ProcessingSource
    {
        Images,
        BasicTextJson,
        DocumentModelJson
    }
}
