namespace UiPath.Shared.Recorder.Design.Services.Contracts
{
    /// <summary>
    /// A selection update's data telling whether the selection was changed at run time, after which the
    /// editors are built again.
    /// </summary>
    internal class SelectionChangesCustomData : ISelectionCustomData
    {
        public bool IsRuntimeUpdated { get; set; }
    }
}
