/*
 * WPF overlay window whose view model is attached as binding context and given a back-reference
 * before the XAML loads. Each IWindow member is implemented explicitly by forwarding to the
 * window's own property, event or method.
 */
using System.Windows;

using UiPath.ClipboardAI.ViewModels;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Windows;

internal partial class ApplicationOverlayWindow : Window, IWindow
{
    public ApplicationOverlayWindow(ApplicationOverlayWindowViewModel viewModel)
    {
        // DataContext and the view model's Window reference are set before InitializeComponent, so
        // bindings created by the XAML already find the view model.
        DataContext = viewModel;
        viewModel.Window = this;
        InitializeComponent();
    }

    event EventHandler IWindow.SourceInitialized
    {
        add => SourceInitialized += value;
        remove => SourceInitialized -= value;
    }

    event EventHandler IWindow.LocationChanged
    {
        add => LocationChanged += value;
        remove => LocationChanged -= value;
    }

    event EventHandler IWindow.Closed
    {
        add => Closed += value;
        remove => Closed -= value;
    }

    bool IWindow.Topmost
    {
        get => Topmost;
        set => Topmost = value;
    }

    double IWindow.Left
    {
        get => Left;
        set => Left = value;
    }

    double IWindow.Top
    {
        get => Top;
        set => Top = value;
    }

    double IWindow.Width
    {
        get => Width;
        set => Width = value;
    }

    double IWindow.Height
    {
        get => Height;
        set => Height = value;
    }

    double IWindow.ActualWidth => ActualWidth;

    double IWindow.ActualHeight => ActualHeight;

    bool IWindow.IsVisible => IsVisible;

    void IWindow.Show() => Show();

    void IWindow.Hide() => Hide();

    bool IWindow.Activate() => Activate();

    void IWindow.Close() => Close();

    /// <summary>
    /// Creates the native window handle if it does not exist yet, without showing the window, and
    /// returns it.
    /// </summary>
    IntPtr IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
}
