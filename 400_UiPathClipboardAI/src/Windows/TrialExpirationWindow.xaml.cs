/*
 * Trial-expiration dialog that links itself to its view model and exposes its native handle.
 */
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.ViewModels;

using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Windows;

internal partial class TrialExpirationWindow : IDialogWindow, IWindow
{
    internal TrialExpirationWindow(TrialExpirationWindowViewModel viewModel)
    {
        viewModel.Window = this;
        DataContext = viewModel;
        InitializeComponent();
    }

    /// <summary>
    /// Creates the native window handle if it does not exist yet, then returns it.
    /// </summary>
    IntPtr IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
}
