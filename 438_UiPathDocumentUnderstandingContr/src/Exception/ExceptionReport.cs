/*
 * Pairs a document id with the reason reported for it.
 */
namespace UiPath.DocumentUnderstanding.Contracts.Exception
{
    public class ExceptionReport
    {
        public string DocumentId { get; set; }

        public string Reason { get; set; }
    }
}
