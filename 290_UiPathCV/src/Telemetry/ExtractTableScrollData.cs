/*
 * Immutable holder of a single boolean Scroll flag set at construction.
 */
namespace UiPath.CV.Telemetry
{
    internal class ExtractTableScrollData
    {
        public ExtractTableScrollData(bool scroll)
        {
            Scroll = scroll;
        }

        public bool Scroll { get;  }
    }
}
