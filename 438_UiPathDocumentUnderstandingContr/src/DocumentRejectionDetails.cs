/*
 * Carries the free-text reason attached to document data when a document is rejected.
 */
namespace UiPath.DocumentUnderstanding.Contracts
{
    public class DocumentRejectionDetails
    {
        public string Reason { get; set; }
    }
}
