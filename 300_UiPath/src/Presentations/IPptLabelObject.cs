/*
 * Contract for an object with a settable label id and justification.
 */
namespace UiPath.Presentations
{
    public interface IPptLabelObject
    {
        string LabelId { get; set; }
        string Justification { get; set; }
    }
}
