namespace UiPath.Shared.Recorder.Contracts
{
    /// <summary>
    /// The source of the elements that a recording selects; handed to the recorder in its options.
    /// </summary>
    internal interface ISelectionProvider
    {
    }
}
