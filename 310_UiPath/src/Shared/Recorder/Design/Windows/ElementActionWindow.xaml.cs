using System;
using System.Windows;
using System.Windows.Interop;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Themes;
using UiPath.Shared.Recorder.Design.ViewModels.Contracts;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.Shared.Recorder.Design.Windows
{
    /// <summary>
    /// Window used to display <see cref="SelectionControl"/> to be used for element addition and actions.
    /// </summary>
    internal partial class ElementActionWindow : RibbonWindow, IWindow
    {
        public ElementActionWindow(IElementActionWindowViewModel viewModel)
        {
            if (viewModel is null)
                throw new ArgumentNullException(nameof(viewModel));

            // The view model gets its window before the data context is set, so bindings evaluated
            // during InitializeComponent can already reach it.
            viewModel.Window = this;
            DataContext = viewModel;
            InitializeComponent();

            // Chrome buttons are hidden after InitializeComponent, because the chrome attached in
            // XAML exists only from then on; a null chrome leaves the buttons untouched.
            var chrome = WindowChrome.GetChrome(this);
            if(chrome is not null)
            {
                chrome.HasCloseButton = false;
                chrome.HasMaximizeButton = false;
                chrome.HasMinimizeButton = false;
            }

            // Sizes are narrowed from double to float for the view model, so for example a width
            // of 300.25 arrives as 300.25f with possible precision loss on large values.
            SizeChanged += (s, ev) => viewModel.OnSizeChanged(new System.Drawing.SizeF((float)ev.NewSize.Width, (float)ev.NewSize.Height));
        }

        /// <summary>
        /// The handle cannot be obtained if Ensure handle is not called.
        /// So we call that before obtaining the handle. (which is done through an extension method that obtains
        /// the handle by instantiating a WindowInteropHelper for the current window)
        /// </summary>
        public IntPtr EnsureHandle() => new WindowInteropHelper(this).EnsureHandle();

        /// <summary>
        /// These explicit members map the interface onto the window so callers only see IWindow
        /// while WPF members stay reachable through the class.
        /// </summary>
        event System.EventHandler IWindow.SourceInitialized
        {
            add => SourceInitialized += value;
            remove => SourceInitialized -= value;
        }

        event System.EventHandler IWindow.LocationChanged
        {
            add => LocationChanged += value;
            remove => LocationChanged -= value;
        }

        event System.EventHandler IWindow.Closed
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

        double IWindow.ActualWidth => ActualWidth;

        double IWindow.ActualHeight => ActualHeight;

        bool IWindow.IsVisible => IsVisible;

        void IWindow.Show() => Show();

        void IWindow.Hide() => Hide();

        bool IWindow.Activate() => Activate();

        void IWindow.Close() => Close();
    }
}
