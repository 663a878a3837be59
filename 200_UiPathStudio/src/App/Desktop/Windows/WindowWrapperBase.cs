using System;
using System.Windows;

namespace UiPath.Studio.App.Desktop.Windows
{
    /// <summary>A window handed around behind <see cref="IWindow"/> that can give back the window it wraps.</summary>
    public interface IWindowWrapper
    {
        object Unwrap();
    }

    /// <summary>
    /// Wraps a WPF window as an <see cref="IWindow"/>; showing and closing go to the window, and a derived
    /// wrapper may show it otherwise.
    /// </summary>
    public abstract class WindowWrapperBase : IWindow, IWindowWrapper
    {
        protected readonly Window _window;

        protected WindowWrapperBase(Window window)
        {
            _window = window;
        }

        public Window Window => _window;

        public virtual bool? ShowDialog() => _window.ShowDialog();

        public virtual void Show() => _window.Show();

        public virtual void Close() => _window.Close();

        public event EventHandler Closed
        {
            add => _window.Closed += value;
            remove => _window.Closed -= value;
        }

        public object Unwrap() => _window;
    }
}
