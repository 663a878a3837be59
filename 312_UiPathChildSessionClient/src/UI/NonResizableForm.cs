using System;
using System.Drawing;
using System.Windows.Forms;

namespace UiPath.ChildSession.Client.UI
{
    /// <summary>
    /// Form (messages) that cannot be resized
    /// </summary>
    public class NonResizableForm : RestorableForm
    {
        private const int WM_NCHITTEST = 0x84;
        private const int HTCAPTION = 2;
        private const int WM_NCLBUTTONDBLCLK = 0xA3;
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_MAXIMIZE = 0xF030;

        public NonResizableForm()
        {
            SuspendLayout();
            // 
            // NonResizableForm
            // 
            BackColor = SystemColors.ActiveCaption;
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            ResumeLayout(false);
        }

        /// <summary>
        /// A form at 0,0 or one that would cross the working area's right or bottom edge is moved
        /// to the bottom-right corner.
        /// </summary>
        protected void EnsureVisibility()
        {
            var screen = Screen.FromPoint(Location);
            if (Location.IsEmpty || !IsFormVisibleAtLocation(Location, screen))
            {
                // Coordinates are relative to the working area's bounds, including its origin,
                // which matters on a secondary screen.
                Location = ToBottomRightPosition(screen);
            }
        }

        private Point ToBottomRightPosition(Screen screen) =>
            new Point(
                screen.WorkingArea.Right - Width - 10,
                screen.WorkingArea.Bottom - Height - 10);

        /// <summary>
        /// Formula for effectively shrinking the workspace rect when this form is moved to the position
        /// (Used when a new message shows up)
        /// </summary>
        private Rectangle ToFormSafeArea(Rectangle workingArea)
        {
            // Shrinks by the form size plus a 10-pixel margin, so Contains holds only where the
            // whole form fits.
            workingArea.Width -= Width + 10;
            workingArea.Height -= Height + 10;
            return workingArea;
        }

        private bool IsFormVisibleAtLocation(Point location, Screen screen) =>
            ToFormSafeArea(screen.WorkingArea).Contains(location);

        protected override void WndProc(ref Message m) // WM_ messages received by the form
        {
            switch (m.Msg)
            {
                // The whole form behaves like the caption
                case WM_NCHITTEST:
                    // Reporting the caption everywhere makes any point drag the form and stops
                    // edge resizing.
                    m.Result = (IntPtr) HTCAPTION;
                    return;
                // Disable double-click caption maximize/restore functionality
                case WM_NCLBUTTONDBLCLK:
                    // Swallowed, because a caption double-click would otherwise maximize the form.
                    return;
                // Disable Maximize (from the system menu, Alt + Space)
                case WM_SYSCOMMAND:
                    var command = m.WParam.ToInt32();
                    if (command == SC_MAXIMIZE)
                    {
                        return;
                    }

                    break;
            }
            base.WndProc(ref m);
        }
    }
}
