/*
 * WPF window that shows a text message, exposes its native handle and reports each render size
 * change in whole pixels.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using ActiproSoftware.Windows.Themes;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using Size = System.Drawing.Size;

namespace UiPath.Shared.Recorder.Design.Windows
{
    /// <inheritdoc />
    internal sealed partial class OverlayTextWindow : Window, IOverlayTextWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OverlayTextWindow"/> class.
        /// </summary>
        public OverlayTextWindow()
        {
            this.InitializeComponent();
        }

        /// <inheritdoc />
        public event EventHandler<Size> WindowSizeChanged;

        /// <inheritdoc />
        public string Text
        {
            // Reads and writes the text block directly, so no binding is involved.
            get => this.MessageTextBlock.Text;
            set => this.MessageTextBlock.Text = value;
        }

        /// <inheritdoc />
        public IntPtr EnsureHandle()
        {
            // Creates the native window when needed, so a handle is available even before the
            // window is shown.
            return new WindowInteropHelper(this).EnsureHandle();
        }

        /// <inheritdoc />
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // The base call runs first so WPF's own size handling finishes before listeners are
            // told.
            base.OnRenderSizeChanged(sizeInfo);

            // Casting truncates rather than rounds: 120.7 by 30.9 becomes 120 by 30.
            var size = new Size((int)sizeInfo.NewSize.Width, (int)sizeInfo.NewSize.Height);
            this.WindowSizeChanged?.Invoke(this, size);
        }
    }
}
