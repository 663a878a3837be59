using UiPath.Shared.Recorder;

namespace UiPath.MobileAutomation.Contracts.Target
{
    /// <summary>
    /// Used to wrap elements for matching
    /// </summary>
    internal interface ITargetDescriptorElement : IDescriptorElement
    {
        /// <summary>
        /// Target that this descriptor element wraps for matching.
        /// </summary>
        IBaseTarget Element { get; }
    }
}
