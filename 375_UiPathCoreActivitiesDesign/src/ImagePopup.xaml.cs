/*
 * Popup window that shows a screenshot near the mouse cursor and closes on a click, on Escape, or
 * when it loses activation. The screenshot arrives through InformativeScreenshotBase64, which
 * raises PropertyChanged so the XAML image can bind to it. Once the native window source exists,
 * the SourceInitialized handler sizes the window to the image and asks MoveImageWnd for a
 * placement. MoveImageWnd tests the cursor point against the primary screen's bounds.
 */
using System;
using System.Activities.Statements;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using UiPath.Core;
using System.Windows.Input;
using System.Windows.Interop;
using Point = System.Drawing.Point;
using Screen = System.Windows.Forms.Screen;

namespace UiPath.Core.Activities.Design
{
    public partial class ImagePopup : System.Windows.Window, INotifyPropertyChanged
    {
        private string _informativeImageBase64;
        public event PropertyChangedEventHandler PropertyChanged;

        public string InformativeScreenshotBase64
        {
            get => _informativeImageBase64;
            set
            {
                _informativeImageBase64 = value;
                OnNotifyPropertyChanged("InformativeScreenshotBase64");
            }
        }
        public bool HasClippingRegion { get; set; }
        public Region ClipRegion { get; set; }

        public bool InformativeScreenshotSetting
        {
            get
            {
                // True whenever any string has been assigned, regardless of its content.
                return _informativeImageBase64 != null;
            }
        }
        private void OnNotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ImagePopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once the native handle exists. It closes the popup when no screenshot was set or
        /// its image could not be loaded; otherwise it sizes the popup and places it at the cursor.
        /// </summary>
        private void ImagePopupWnd_SourceInitialized(object sender, System.EventArgs e)
        {
            try
            {

                // Closes before any sizing when no screenshot is set or the image has no source.
                // Exceptions from this check are swallowed, and sizing then continues.
                if (!InformativeScreenshotSetting || informativeImage.Source == null)
                {
                    this.Close();
                    return;
                }
            }
            catch { }
            // The window takes the Width and Height of the image source.
            this.Width = informativeImage.Source.Width;
            this.Height = informativeImage.Source.Height;
            this.WindowStartupLocation = WindowStartupLocation.Manual;

            // The cursor position is converted to device-independent units before it is used for
            // placement.
            Point condindMousePoint = UiPath.Core.Setup.GetDeviceIndependentPoint(UiPath.Core.NativeMethods.GetMousePosition());
            MoveWindowDirection moveDirection = MoveImageWnd(condindMousePoint, informativeImage);
            if (moveDirection == MoveWindowDirection.No)
            {
                Left = condindMousePoint.X;
                Top = condindMousePoint.Y;
            }
            else
            {
                IntPtr handle = new WindowInteropHelper(this).Handle;
                // For Left, only Top follows the cursor; for Top, only Left does. LeftTop instead
                // centers the popup on the screen that holds this window.
                switch (moveDirection)
                {
                    case MoveWindowDirection.Left:
                        Top = condindMousePoint.Y;
                        break;
                    case MoveWindowDirection.Top:
                        Left = condindMousePoint.X;
                        break;
                    case MoveWindowDirection.LeftTop:
                        {
                            // Example at scale 1 on a 1920x1080 screen at the origin: centerPoint
                            // is (960, 540), so a 400x300 popup gets Left 760 and Top 390.
                            Point centerPoint =
                                Setup.GetDeviceIndependentPoint(new Point(Screen.FromHandle(handle).Bounds.Width / 2,
                                    Screen.FromHandle(handle).Bounds.Height / 2));
                            Left = Screen.FromHandle(handle).Bounds.Left + centerPoint.X - Width / 2;
                            Top = Screen.FromHandle(handle).Bounds.Top + centerPoint.Y - Height / 2;
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Checks vertical overflow first. If the image would pass the primary screen's bottom, the
        /// result is LeftTop when it also passes the right edge, else Top. Otherwise the result is
        /// Left on right overflow alone, else No. Example: cursor (1800, 500), image 300x200,
        /// screen 1920x1080 gives a bottom of 700, which fits, and a right edge of 2100, which does
        /// not, so the result is Left.
        /// </summary>
        private MoveWindowDirection MoveImageWnd(Point mousePoint, System.Windows.Controls.Image image)
        {
            if (mousePoint.Y + image.Source.Height > Screen.PrimaryScreen.Bounds.Bottom)
            {
                if (mousePoint.X + image.Source.Width > Screen.PrimaryScreen.Bounds.Right)
                    return MoveWindowDirection.LeftTop;
                else
                    return MoveWindowDirection.Top;
            }
            if (mousePoint.X + image.Source.Width > Screen.PrimaryScreen.Bounds.Right)
                return MoveWindowDirection.Left;
            else return MoveWindowDirection.No;
        }

        private void ImagePopupWnd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch { }
        }

        /// <summary>
        /// Activating any other window dismisses the popup.
        /// </summary>
        private void ImagePopupWnd_Deactivated(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch { }
        }

        private void ImagePopupWnd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
