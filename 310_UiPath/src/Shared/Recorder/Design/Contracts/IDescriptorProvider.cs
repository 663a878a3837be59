namespace UiPath.Shared.Recorder.Design.Contracts
{
    /// <summary>
    /// Describes the elements that a recording picks; handed to the recorder in its options.
    /// </summary>
    internal interface IDescriptorProvider
    {
    }
}
