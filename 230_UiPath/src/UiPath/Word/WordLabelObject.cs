/*
 * Plain settable holder for a label identifier and its justification text.
 */
namespace UiPath.Word
{
    public class WordLabelObject : IWordLabelObject
    {
        public string LabelId { get; set; }
        public string Justification { get; set; }
    }
}
