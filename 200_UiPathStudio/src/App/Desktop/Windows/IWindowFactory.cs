using System;
using System.ComponentModel;
using System.Windows;

namespace UiPath.Studio.App.Desktop.Windows
{
    /// <summary>
    /// Shows the studio's dialogs: a window of the given type over the view model, owned by the main window.
    /// </summary>
    public interface IWindowFactory
    {
        /// <summary>A window of the given type over the view model, wrapped by the host but not shown yet.</summary>
        IWindow CreateWindow<ViewType>(INotifyPropertyChanged vm) where ViewType : Window;

        /// <summary>The view model's result once the dialog is closed.</summary>
        TResult ShowDialog<TResult, TWindow>(TResult viewModel) where TWindow : Window, new();

        /// <summary>The window's dialog result once it is closed.</summary>
        bool? ShowDialog<TWindow>(object viewModel) where TWindow : Window, new();

        /// <summary>The given window over the view model, shown as a dialog; its dialog result once it is closed.</summary>
        bool? ShowDialog(Window window, object viewModel);

        /// <summary>The window that the function creates, wrapped by the host (owner and placement) but not shown yet.</summary>
        IWindow CreateWithWindowFactory(Func<Window> createWindow);
    }
}
