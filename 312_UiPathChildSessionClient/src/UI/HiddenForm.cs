using System;
using System.Drawing;
using System.Windows.Forms;

namespace UiPath.ChildSession.Client.UI
{
    /// <summary>
    /// Hidden form that owns its windows (is always on top)
    /// </summary>
    public class HiddenForm : Form
    {
        /// <summary>
        /// Size 0, off-screen and minimized, so showing it as an owner never puts anything on
        /// screen.
        /// </summary>
        public HiddenForm()
        {
            Text = "UiPath Windows Forms Worker";
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.None;
            Size = new Size(0, 0);
            StartPosition = FormStartPosition.Manual;
            Location = new Point(-1000, -1000);
            WindowState = FormWindowState.Minimized;
            Visible = false;
        }

        /// <summary>
        /// Overriden to avoid appearing in Alt + Tab
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                // 0x80 is WS_EX_TOOLWINDOW, which keeps the window out of Alt+Tab.
                cp.ExStyle |= 0x80;
                return cp;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Set again on load because Show would otherwise make the form visible.
            WindowState = FormWindowState.Minimized;
            Visible = false;
            base.OnLoad(e);
        }
    }
}
