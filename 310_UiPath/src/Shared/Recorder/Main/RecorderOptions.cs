/*
 * A mutable bag of recorder settings: owner and helper window handles, selection and descriptor
 * providers, the application element, and flags for which selection actions are offered.
 * SnapToApplication starts true and PauseDuration starts at 5; every other member starts at its
 * type's default (zero, null or false).
 */
using System;
using UiPath.Shared.Recorder.Main.Contracts;

namespace UiPath.Shared.Recorder.Main
{
    internal class RecorderOptions : IRecorderOptions
    {
        public IntPtr OwnerHandle { get; set; }
        public Recorder.Design.Windows.Contracts.IWindow HelperWindow { get; set; }
        public IntPtr HelperWindowHandle { get; set; }

        public Recorder.Contracts.ISelectionProvider SelectionProvider { get; set; }
        public Recorder.Design.Contracts.IDescriptorProvider DescriptorProvider { get; set; }

        public IDescriptorElement Application { get; set; }
        public bool SnapToApplication { get; set; } = true;
        public int PauseDuration { get; set; } = 5;

        public bool EnableConfirmSelection { get; set; }
        public bool EnableChangeAnchor { get; set; }
        public bool EnableAddAnchor { get; set; }
        public bool EnableActionPicker { get; set; }
        public bool ChangeApplication { get; set; }

        public bool ReactToSelectionChanges { get; set; }
    }
}
