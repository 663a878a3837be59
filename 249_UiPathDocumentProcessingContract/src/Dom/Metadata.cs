namespace UiPath.DocumentProcessing.Contracts.Dom
{
    /// <summary>
    /// A metadata entry of a document or page, carried along as it came in.
    /// </summary>
    public class Metadata
    {
    }
}
