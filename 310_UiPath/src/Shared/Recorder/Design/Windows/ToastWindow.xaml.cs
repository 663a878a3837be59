/*
 * Toast that shows a message and, only while IsCancelable is true, shows a close button and
 * forwards mouse-up, key-down and key-up input as events. Cancel is raised either by clicking the
 * close button or by MouseClick when the pointer is over that button, which lets a caller relay a
 * click it captured elsewhere. Render size changes are reported in whole pixels.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using ActiproSoftware.Windows.Themes;
using UiPath.Shared.Activities.Design.Extensions;
using UiPath.Shared.Recorder.Contracts;
using UiPath.Shared.Recorder.Design.Extensions;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace UiPath.Shared.Recorder.Design.Windows
{
    /// <inheritdoc />
    internal partial class ToastWindow : Window, IToastWindow
    {
        /// <summary>
        /// Backing value for IsCancelable; the setter also drives the close button's visibility, so
        /// assign the property, not this field.
        /// </summary>
        private bool _isCancelable;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToastWindow"/> class.
        /// </summary>
        public ToastWindow()
        {
            InitializeComponent();
        }

        /// <inheritdoc />
        public event EventHandler Cancel;

        /// <inheritdoc />
        public event EventHandler<MouseInputEventArgs> WindowMouseUp;

        /// <inheritdoc />
        public event EventHandler<KeyboardInputEventArgs> WindowKeyDown;

        /// <inheritdoc />
        public event EventHandler<KeyboardInputEventArgs> WindowKeyUp;

        /// <inheritdoc />
        public event EventHandler<Size> WindowSizeChanged;

        /// <inheritdoc />
        /// <summary>
        /// The handle cannot be obtained if Ensure handle is not called.
        /// So we call that before obtaining the handle. (which is done through an extension method that obtains
        /// the handle by instantiating a WindowInteropHelper for the current window)
        /// </summary>
        public IntPtr EnsureHandle()
        {
            // Creates the native window if needed, so the handle is valid even before Show.
            return new WindowInteropHelper(this).EnsureHandle();
        }

        /// <inheritdoc />
        public string Message
        {
            get => TextBlock.Text;
            set => TextBlock.Text = value;
        }

        /// <inheritdoc />
        public bool IsCancelable
        {
            get => _isCancelable;
            set
            {
                _isCancelable = value;
                // Collapsed rather than Hidden, so the button takes no layout space on a toast
                // that cannot be cancelled.
                CloseButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <inheritdoc />
        public void MouseClick(Point position)
        {
            // A toast that cannot be cancelled ignores relayed clicks entirely.
            if (!IsCancelable)
                return;

            // The position argument is not used; only WPF's current hover state of the button
            // decides whether Cancel is raised.
            if (CloseButton.IsMouseOver)
            {
                Cancel?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Truncated like the overlay window: 200.9 by 48.5 becomes 200 by 48.
            var size = new Size((int)sizeInfo.NewSize.Width, (int)sizeInfo.NewSize.Height);
            this.WindowSizeChanged?.Invoke(this, size);
        }

        private void ToastWindowOnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!IsCancelable)
                return;

            // The position is taken relative to this window and converted to a drawing point, and
            // the WPF button is mapped to the selection mouse button.
            this.WindowMouseUp?.Invoke(
                this,
                new MouseInputEventArgs(e.GetPosition(this).ToDrawingPoint(), e.ChangedButton.ToSelectionMouseButton()));
        }

        private void CloseButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Checked again here so Cancel is raised only while the toast is cancelable.
            if (!IsCancelable)
                return;

            Cancel?.Invoke(this, EventArgs.Empty);
        }

        private void ToastWindowOnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsCancelable)
                return;

            // Only the key and the current modifier state are forwarded.
            WindowKeyDown?.Invoke(this, new KeyboardInputEventArgs(e.Key, e.KeyboardDevice.Modifiers));
        }

        private void ToastWindowOnKeyUp(object sender, KeyEventArgs e)
        {
            if (!IsCancelable)
                return;

            WindowKeyUp?.Invoke(this, new KeyboardInputEventArgs(e.Key, e.KeyboardDevice.Modifiers));
        }
    }
}
