/*
 * Sign-in dialog bound to its view model, where Escape closes the dialog through that view model.
 */
using System.Windows;
using System.Windows.Input;

using UiPath.Shared.Recorder.Design.Windows.Contracts;

using UiPath.ClipboardAI.ViewModels;

namespace UiPath.ClipboardAI.Windows;

internal partial class SignInWithGoogleWindow : Window, IDialogWindow, IWindow
{
    private readonly SignInWithGoogleWindowViewModel _viewModel;
    public SignInWithGoogleWindow(SignInWithGoogleWindowViewModel viewModel)
    {
        _viewModel = viewModel;
        viewModel.Window = this;
        DataContext = viewModel;
        InitializeComponent();
    }

    /// <summary>
    /// The preview event lets Escape reach the view model before child controls see it. Keys that
    /// are already handled are ignored, and Escape is marked handled to stop further routing.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);
        if (e.Handled) return;
        if (e.Key == Key.Escape)
        {
            _viewModel.Close();
            e.Handled = true;
        }
    }

    IntPtr IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
}
