using System;
using System.Drawing;
using System.Windows.Forms;
using UiPath.ChildSession.Client.Helpers;

namespace UiPath.ChildSession.Client.UI
{
    /// <summary>
    /// Form that is resizable but has no title bar, caption or native buttons (close, etc.)
    /// Adapted from https://github.com/dotnet/winforms/issues/3752#issuecomment-634286359 (very stack-overflowish :)
    /// </summary>
    public class ResizableBorderlessForm : RestorableForm
    {
        private const int WM_NCHITTEST = 0x84;
        private const int WM_SIZING = 0x214;
        private const int HTCAPTION = 2;
        private const int FrameWidth = 6;

        /// <summary>
        /// A 1-pixel padding stands in for a border, since FormBorderStyle.None draws none.
        /// </summary>
        private bool _manualBorderVisible = true;

        private bool ManualBorderVisible
        {
            get => _manualBorderVisible;
            set
            {
                // Layout changes only when the value actually changes.
                if (value == _manualBorderVisible) return;
                _manualBorderVisible = value;
                Padding = value ? new Padding(1) : Padding.Empty;
            }
        }

        public ResizableBorderlessForm()
        {
            SuspendLayout();
            // 
            // ResizableBorderlessForm
            // 
            BackColor = SystemColors.ActiveCaption;
            ClientSize = new Size(284, 261);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            Padding = new Padding(1);
            ResumeLayout(false);
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Here we handle some WM_ messages
                // Messages coming from the OS are integers. We are converting the integers to a named constants
                // using pre-existing MSDN definitions. We are then matching the messages to their handler code.
                case WM_NCHITTEST:
                    // When maximized the whole form reports as caption, so the edges offer no
                    // resize.
                    if (WindowState == FormWindowState.Maximized)
                    {
                        m.Result = (IntPtr)HTCAPTION;
                        return;
                    }
                    var point = PointToClient(PInvokeHelper.PointFromLParam(m.LParam));
                    // Hits within FrameWidth pixels of the client edge resize; the rest is treated
                    // as set by the helper.
                    m.Result = PInvokeHelper.ComputeHitTestResult(point, ClientSize, FrameWidth);
                    return;

                // Custom resizing
                case WM_SIZING when FormSizeUtils != null:
                    // The edited rect is written back to lParam before the base WndProc runs, so
                    // Windows applies the adjusted size.
                    var rc = PInvokeHelper.RectFromLParam(m.LParam);
                    FormSizeUtils.AdjustSizing(m.WParam.ToInt32(), ref rc);
                    PInvokeHelper.RectToLParam(rc, m.LParam);
                    break;
            }

            base.WndProc(ref m);
        }

        protected override void OnResize(EventArgs e)
        {
            // The manual border is hidden while maximized so the content reaches the screen edges.
            ManualBorderVisible = WindowState != FormWindowState.Maximized;
            base.OnResize(e);
        }

        /// <summary>
        /// Subclasses return an instance to keep the aspect ratio, and null leaves resizing free.
        /// </summary>
        private protected virtual FormSizeUtils FormSizeUtils => null;
    }
}
