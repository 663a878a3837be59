namespace UiPath.Shared.Recorder.Main.Contracts
{
    /// <summary>
    /// The options of the selection that a helper control serves.
    /// </summary>
    internal interface ISelectionOptions
    {
    }
}
