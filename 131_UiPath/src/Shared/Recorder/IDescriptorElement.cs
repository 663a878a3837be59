namespace UiPath.Shared.Recorder
{
    /// <summary>
    /// An element that the recorder matches against.
    /// </summary>
    public interface IDescriptorElement
    {
    }
}
