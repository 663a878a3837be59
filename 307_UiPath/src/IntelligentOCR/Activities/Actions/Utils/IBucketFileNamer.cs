/*
 * Produces storage bucket paths for a document and its related artifacts. Only the document path
 * depends on an input path; every other path is built without arguments.
 */
namespace UiPath.IntelligentOCR.Activities.Actions.Utils
{
    public interface IBucketFileNamer
    {
        string GetDocumentBucketPath(string documentPath);
        string GetEncodedDocumentBucketPath();
        string GetTextBucketPath();
        string GetDomBucketPath();
        string GetTaxonomyBucketPath();
        string GetInputResultsBucketPath();
        string GetOutputResultsBucketPath();
        string GetExtractorPayloadsBucketPath();
    }
}
