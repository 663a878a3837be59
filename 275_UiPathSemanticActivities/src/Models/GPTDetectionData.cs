
/*
 * Wraps a document's text as detection input for the GPT path.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal class GPTDetectionData : IDetectionData
    {
        public DocumentText Document { get; set; }
    }
}
