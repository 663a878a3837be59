/*
 * Settings dialog bound to a SettingsViewModel that limits its height to the primary screen and
 * flags its view model as closed after closing.
 */
using System;
using System.Windows;

using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.ViewModels;
using UiPath.ClipboardAI.ViewModels.Settings;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Windows;

internal partial class SettingsWindow : IDialogWindow, IWindow
{
    internal SettingsWindow(SettingsViewModel vm)
    {
        vm.Window = this;
        DataContext = vm;
        // Keeps 50 pixels of the primary screen height free.
        MaxHeight = SystemParameters.PrimaryScreenHeight - 50;
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // The cast throws unless DataContext is still a BaseWindowViewModel at this point.
        base.OnClosed(e);
        ((BaseWindowViewModel)DataContext).IsClosed = true;
    }

    IntPtr IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
}
