/*
 * Provides a bare toolbar window that meets IToolbarWindow without any components. Both handle
 * queries return empty sequences, and the three notification methods do nothing. The IWindow
 * members are implemented explicitly and forward to the matching WPF Window members. WindowHandle
 * is captured from the native window on the first Loaded event and is not changed after that.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;

using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Windows
{
    public partial class NoRibbonToolbarWindow : Window, IToolbarWindow
    {
        public NoRibbonToolbarWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Stays IntPtr.Zero until OnLoaded runs, and EnsureHandle does not assign it.
        /// </summary>
        public IntPtr WindowHandle { get; private set; }

        public IEnumerable<IntPtr> GetTopMostComponentsHandles()
        {
            // No child components exist, so callers get an empty sequence rather than null.
            return Array.Empty<IntPtr>();
        }

        public IEnumerable<IntPtr> GetComponentsHandles()
        {
            return Array.Empty<IntPtr>();
        }

        /// <summary>
        /// Notifications are accepted and ignored, so callers can send them without checking the
        /// window type.
        /// </summary>
        public void NotifyExtensionWindowShown()
        { }

        public void NotifyExtensionWindowClosed()
        { }

        public void NotifyEnsureVisibilityRequested()
        { }

        /// <summary>
        /// These explicit implementations let code that only sees IWindow drive this WPF window
        /// directly.
        /// </summary>
        void IWindow.Close() => Close();

        bool IWindow.Activate() => Activate();

        void IWindow.Hide() => Hide();

        void IWindow.Show() => Show();

        double IWindow.ActualHeight => ActualHeight;

        double IWindow.ActualWidth => ActualWidth;

        bool IWindow.IsVisible => IsVisible;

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

        private bool _isLoaded;
        /// <summary>
        /// Loaded can fire more than once; the flag makes sure the handle is read only once.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;

            _isLoaded = true;
            WindowHandle = new WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// Creates the native window if needed, without showing it, and returns its handle;
        /// WindowHandle is left unchanged.
        /// </summary>
        IntPtr IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
    }
}
