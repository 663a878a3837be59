/*
 * Immutable pair of a scroll value and an element type, both stored as the strings passed in.
 */
namespace UiPath.CV.Telemetry
{
    internal class ActivityScrollData
    {
        public ActivityScrollData(string scroll, string elementType)
        {
            Scroll = scroll;
            ElementType = elementType;
        }

        public string Scroll {  get; }
        public string ElementType { get; }
    }
}
