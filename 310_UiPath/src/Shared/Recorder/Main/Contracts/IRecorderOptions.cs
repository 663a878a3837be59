using System;

namespace UiPath.Shared.Recorder.Main.Contracts
{
    /// <summary>
    /// How a recording runs: its owner and helper windows, where selections and descriptors come from,
    /// the application it is bound to, and which actions it offers.
    /// </summary>
    internal interface IRecorderOptions
    {
        IntPtr OwnerHandle { get; set; }
        Design.Windows.Contracts.IWindow HelperWindow { get; set; }
        IntPtr HelperWindowHandle { get; set; }

        Recorder.Contracts.ISelectionProvider SelectionProvider { get; set; }
        Design.Contracts.IDescriptorProvider DescriptorProvider { get; set; }

        IDescriptorElement Application { get; set; }
        bool SnapToApplication { get; set; }
        int PauseDuration { get; set; }

        bool EnableConfirmSelection { get; set; }
        bool EnableChangeAnchor { get; set; }
        bool EnableAddAnchor { get; set; }
        bool EnableActionPicker { get; set; }
        bool ChangeApplication { get; set; }

        bool ReactToSelectionChanges { get; set; }
    }
}
