using UiPath.MobileAutomation.Contracts.Target;

namespace UiPath.MobileAutomation.Models.Descriptor
{
    /// <summary>
    /// A target built from a described element, wrapped for matching.
    /// </summary>
    internal class TargetDescriptorElement : ITargetDescriptorElement
    {
        public TargetDescriptorElement(IBaseTarget element)
        {
            Element = element;
        }

        public IBaseTarget Element { get; }

        /// <summary>A mobile target has no region on this screen.</summary>
        public System.Drawing.RectangleF Region => System.Drawing.RectangleF.Empty;
    }
}
