/*
 * WPF toast window set up like the overlay window, with its view model bound as context and
 * IWindow forwarded explicitly. It also routes mouse-leave and key-down input to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using UiPath.ClipboardAI.ViewModels;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Windows;

internal partial class ApplicationToastWindow : Window, IWindow
{
    /// <summary>
    /// Kept so the input overrides below can call back into the view model.
    /// </summary>
    private readonly ApplicationToastWindowViewModel _viewModel;

    public ApplicationToastWindow(ApplicationToastWindowViewModel viewModel)
    {
        DataContext = viewModel;
        _viewModel = viewModel;
        _viewModel.Window = this;
        InitializeComponent();
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
        base.OnMouseLeave(e);

        // Events already marked handled are not passed to the view model.
        if (e.Handled)
            return;

        _viewModel.HandleMouseLeave();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);

        if (e.Handled)
            return;

        // The view model's return value decides Handled, so the event is marked handled only when
        // the view model reports that it consumed the key.
        e.Handled = _viewModel.HandleKey(e.Key);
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
    /// Creates the native handle on demand, even before Show, so callers can use it while the
    /// window is hidden.
    /// </summary>
    IntPtr IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
}
