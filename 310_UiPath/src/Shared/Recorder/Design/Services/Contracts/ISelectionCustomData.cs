namespace UiPath.Shared.Recorder.Design.Services.Contracts
{
    /// <summary>
    /// Extra data that comes with a selection update.
    /// </summary>
    internal interface ISelectionCustomData
    {
    }
}
