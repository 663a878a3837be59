/*
 * Tutorial window kept maximized that hands closing, Escape, Enter and next-step events to its
 * view model, which can block closing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.ClipboardAI.ViewModels.Tutorial;

namespace UiPath.ClipboardAI.Windows.Tutorial;

internal partial class TutorialWindow : Window, IWindow
{
    public TutorialWindow(TutorialViewModel viewModel)
    {
        InitializeComponent();
        // Assigned after InitializeComponent, so the XAML bindings resolve against this view
        // model.
        DataContext = ViewModel = viewModel;
        ViewModel.Window = this;
    }

    public TutorialViewModel ViewModel { get; }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        // Cancels the close whenever the view model's ShouldClose returns false.
        e.Cancel = !ViewModel.ShouldClose();
    }

    protected override void OnStateChanged(EventArgs e)
    {
        // Any restore to Normal is turned straight back into Maximized; Minimized is left alone.
        if (WindowState == WindowState.Normal) WindowState = WindowState.Maximized;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Handled) return;
        // Escape closes and Enter advances. Neither marks the event handled.
        if (e.Key == Key.Escape) ViewModel.Close();
        if (e.Key == Key.Enter) ViewModel.OnNextStep();
    }

    /// <summary>
    /// Event handler that advances the tutorial in the same way as Enter.
    /// </summary>
    private void OnNextTutorialStep(object sender, EventArgs e) => ViewModel.OnNextStep();

    IntPtr IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
}
