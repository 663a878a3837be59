using UiPath.Shared.Recorder;

namespace UiPath.MobileAutomation.Models.Descriptor
{
    /// <summary>
    /// An element or window of the device's screen as the interaction service describes it.
    /// </summary>
    internal class MobileReferenceDescriptorElement : IDescriptorElement
    {
        /// <summary>A reference to a mobile element has no region on this screen.</summary>
        public System.Drawing.RectangleF Region => System.Drawing.RectangleF.Empty;
    }
}
