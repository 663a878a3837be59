using System.Drawing;

namespace UiPath.Shared.Recorder
{
    /// <summary>
    /// An element that the recorder matches against, with the screen region that the recorder highlights.
    /// </summary>
    public interface IDescriptorElement
    {
        RectangleF Region { get; }
    }
}
