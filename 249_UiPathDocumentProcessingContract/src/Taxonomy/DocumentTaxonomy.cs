namespace UiPath.DocumentProcessing.Contracts.Taxonomy
{
    /// <summary>
    /// The taxonomy (document types and their fields) that extraction results refer to.
    /// </summary>
    public class DocumentTaxonomy
    {
    }
}
