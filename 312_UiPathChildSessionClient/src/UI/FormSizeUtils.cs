using System.Drawing;
using System.Windows.Forms;
using UiPath.ChildSession.Client.Helpers;

namespace UiPath.ChildSession.Client.UI
{
    /// <summary>
    /// Helpers for the keep-aspect-ratio form resizing
    /// REF: https://stackoverflow.com/a/9542050/1727769
    /// </summary>
    internal sealed class FormSizeUtils
    {
        /// <summary>
        /// WMSZ_* values are the edge codes that WM_SIZING passes in wParam.
        /// </summary>
        private const int WMSZ_LEFT = 1;
        private const int WMSZ_RIGHT = 2;
        private const int WMSZ_TOP = 3;
        private const int WMSZ_TOPLEFT = 4;
        private const int WMSZ_TOPRIGHT = 5;
        private const int WMSZ_BOTTOM = 6;
        private const int WMSZ_BOTTOMLEFT = 7;
        private const int WMSZ_BOTTOMRIGHT = 8;

        /// <summary>
        /// Screen and track size are read once per instance, so later display changes are not seen.
        /// </summary>
        public Rectangle ScreenSize { get; } = Screen.PrimaryScreen.Bounds;
        private Size MaxWindowTrackSize { get; } = SystemInformation.MaxWindowTrackSize;

        private readonly double _aspectRatio;
        private readonly Form _form;
        /// <summary>
        /// The chrome sizes are the non-client border totals; the aspect ratio applies only to the
        /// client area inside them.
        /// </summary>
        private readonly int _chromeWidth;
        private readonly int _chromeHeight;

        public FormSizeUtils(Form form, int chromeWidth, int chromeHeight)
        {
            // Example: a 1920x1080 screen gives a ratio of about 1.778.
            _aspectRatio = (double) ScreenSize.Width / ScreenSize.Height;
            _form = form;
            _chromeWidth = chromeWidth;
            _chromeHeight = chromeHeight;
        }
        public void SetInitialPosition(Rectangle normalPosition)
        {
            // The designer's minimum width is used as the client width, and the height follows
            // from the ratio.
            var minHeight = _form.MinimumSize.Width;
            // Example: minimum width 320 with 16x39 chrome gives a minimum size of 336x219 at
            // 16:9.
            _form.MinimumSize = new Size(minHeight + _chromeWidth, (int) (minHeight / _aspectRatio) + _chromeHeight);

            void SetDefaultSettings()
            {
                normalPosition.Size = _form.MinimumSize;
                // Placed near the top-right corner, inset by a tenth of the form width on each
                // side.
                normalPosition.Location = new Point(ScreenSize.Width - _form.Width - _form.Width / 10, _form.Width / 10);
            }

            // A saved size that leaves no client area (for example an empty Rectangle) falls back
            // to the defaults.
            if (normalPosition.Height <= _chromeHeight)
            {
                SetDefaultSettings();
            }
            else if (normalPosition.Width <= _chromeWidth)
            {
                SetDefaultSettings();
            }

            _form.Location = normalPosition.Location;

            var size = normalPosition.Size;
            // The size is reduced along whichever axis is too large, so it only shrinks toward the
            // ratio.
            if ((double) (size.Width - _chromeWidth) / (size.Height - _chromeHeight) > _aspectRatio)
            {
                size.Height = CalcHeightByWidth(size.Width);
            }
            else
            {
                size.Width = CalcWidthByHeight(size.Height);
            }

            _form.Size = size;
            
            // Must run after the size is set, because Right and Bottom depend on it.
            EnsureVisible();
        } 
        
        /// <summary>
        /// Aligns the form to fully fit in the visible screen area
        /// </summary>
        private void EnsureVisible()
        {
            // Right and bottom are clamped first and left and top last, so a form larger than the
            // screen ends up anchored at 0,0.
            if (_form.Right > ScreenSize.Width)
            {
                _form.Left = ScreenSize.Width - _form.Width;
            }

            if (_form.Bottom > ScreenSize.Height)
            {
                _form.Top = ScreenSize.Height - _form.Height;
            }

            if (_form.Left < 0)
            {
                _form.Left = 0;
            }

            if (_form.Top < 0)
            {
                _form.Top = 0;
            }
        }

        /// <summary>
        /// Calculates (non-client) height based on the (non-client) width
        /// </summary>
        /// <param name="width">non-client width</param>
        /// <returns>non-client height</returns>
        private int CalcHeightByWidth(int width) => (int)((width - _chromeWidth) / _aspectRatio) + _chromeHeight;
        /// <summary>
        /// Calculates (non-client) width based on the (non-client) height
        /// </summary>
        /// <param name="height">non-client height</param>
        /// <returns>non-client width</returns>
        private int CalcWidthByHeight(int height) => (int)((height - _chromeHeight) * _aspectRatio) + _chromeWidth;

        /// <summary>
        /// Calculates (non-client) size for the new form size based on the new client width
        /// </summary>
        /// <param name="width">new client width</param>
        /// <returns>new client size</returns>
        private Size GetSizeForHorizontalResize(int width)
        {
            var newWidth = _chromeWidth + width;
            if (newWidth > MaxWindowTrackSize.Width)
            {
                newWidth = MaxWindowTrackSize.Width;
            }

            var newHeight = CalcHeightByWidth(newWidth);
            if (newHeight > MaxWindowTrackSize.Height)
            {
                newHeight = MaxWindowTrackSize.Height;
                newWidth = CalcWidthByHeight(newHeight);
            }

            return new Size(newWidth, newHeight);
        }

        /// <summary>
        /// Calculates (non-client) size for the new form size based on the new client height
        /// </summary>
        /// <param name="height">new client height</param>
        /// <returns>new client size</returns>
        private Size GetSizeForVerticalResize(int height)
        {
            var newHeight = _chromeHeight + height;
            if (newHeight > MaxWindowTrackSize.Height)
            {
                newHeight = MaxWindowTrackSize.Height;
            }

            var newWidth = CalcWidthByHeight(newHeight);
            if (newWidth > MaxWindowTrackSize.Width)
            {
                newWidth = MaxWindowTrackSize.Width;
                newHeight = CalcHeightByWidth(newWidth);
            }

            return new Size(newWidth, newHeight);
        }

        /// <summary>
        /// Adjusts the window rect (based on the aspect ratio and screen size) after user action resize
        /// </summary>
        /// <param name="edge">edge resize where the user grabbed the window regarding DPI at the time window was created</param>
        /// <param name="rc">window position (RECT at the time the user resizes the window)</param>
        public void AdjustSizing(
            int edge,
            ref PInvokeHelper.Rect rc)
        {
            // WM_SIZING gives the outer window rect, so the chrome is taken off before the client
            // size is computed.
            var width = rc.Right - rc.Left - _chromeWidth; // witdh without margins
            var height = rc.Bottom - rc.Top - _chromeHeight; // height without margins
            Size newSize;
            switch (edge)
            {
                case WMSZ_LEFT:
                case WMSZ_RIGHT:
                    // resize by width and adjust the height
                    newSize = GetSizeForHorizontalResize(width);

                    // top left corner of the new rect
                    if (edge == WMSZ_LEFT) rc.Left = rc.Right - newSize.Width;
                    if (edge == WMSZ_RIGHT) rc.Right = rc.Left + newSize.Width;
                    rc.Top = (rc.Top + rc.Bottom)/2 - newSize.Height/2;
                    rc.Bottom = rc.Top + newSize.Height;
                    break;
                case WMSZ_TOP:
                case WMSZ_BOTTOM:
                    // resize by height and adjust the width
                    newSize = GetSizeForVerticalResize(height);

                    // top left corner of the new rect
                    if (edge == WMSZ_TOP) rc.Top = rc.Bottom - newSize.Height;
                    if (edge == WMSZ_BOTTOM) rc.Bottom = rc.Top + newSize.Height;
                    rc.Left = (rc.Left + rc.Right) / 2 - newSize.Width / 2;
                    rc.Right = rc.Left + newSize.Width;
                    break;
                case WMSZ_TOPLEFT:
                case WMSZ_TOPRIGHT:
                case WMSZ_BOTTOMLEFT:
                case WMSZ_BOTTOMRIGHT:
                    // calculate proper size based on the closest diagonal
                    var widthDominates = (height * _aspectRatio < width);
                    newSize = widthDominates ? GetSizeForHorizontalResize(width) : GetSizeForVerticalResize(height);
                    
                    // top left corner of the new rect
                    if (edge == WMSZ_TOPLEFT || edge == WMSZ_BOTTOMLEFT)
                        rc.Left = rc.Right - newSize.Width;
                    if (edge == WMSZ_TOPRIGHT || edge == WMSZ_BOTTOMRIGHT)
                        rc.Right = rc.Left + newSize.Width;
                    if (edge == WMSZ_TOPLEFT || edge == WMSZ_TOPRIGHT)
                        rc.Top = rc.Bottom - newSize.Height;
                    if (edge == WMSZ_BOTTOMLEFT || edge == WMSZ_BOTTOMRIGHT)
                        rc.Bottom = rc.Top + newSize.Height;
                    
                    break;
            }
        }
    }
}
