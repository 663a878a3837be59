using UiPath.Shared.Recorder.Enums;

namespace UiPath.Shared.Recorder.Main.Contracts
{
    /// <summary>
    /// The state of a running selection that its helper windows read and steer: whether it takes input,
    /// what it picks, and which element is the current one.
    /// </summary>
    internal interface ISelectionInteraction
    {
        bool IsInteractive { get; }

        SelectionMode SelectionMode { get; set; }

        void SetSelected(IDescriptorElement element);
    }
}
