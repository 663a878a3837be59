/*
 * Small fixed-size window whose single button switches the input desktop back to "Default" and
 * then hides the window. Close requests from the user are cancelled, so the form stays alive and
 * comes back through ShowInFront. The keep-on-top toggle is saved in its own settings file; the
 * title bar's other buttons are hidden.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using UiPath.ChildSession.Client.Helpers;
using Resources = UiPath.Robot.Core.Properties.Resources;

namespace UiPath.ChildSession.Client.UI
{
    public class SwitchToMainDesktopForm : NonResizableForm
    {
        private IContainer components;
        private TitleBarControl titleBarControl;
        private Panel panelFront;
        private Panel panelBack;
        private Button btnSwitchToMainDesktop;

        public SwitchToMainDesktopForm()
        {
            // Unlike the other forms, this one passes true as the second argument.
            InitSettings("ExitToMainDesktop.json", true);
            InitializeComponent();
            Text = Resources.ChildSession_Title;
            btnSwitchToMainDesktop.Text = Resources.ChildSession_SwitchToMainSession;
            titleBarControl.HideButtons();
            TopMost = titleBarControl.KeepOnTop = _settings.Data.AlwaysOnTop;
            titleBarControl.KeepOnTop_ValueChanged += (object _, bool on) => TopMost = _settings.Data.AlwaysOnTop = on;
            //This window shall not be able to be pinned on the taskbar or to the start menu
            WindowPropertyStore.PreventPinning(Handle);
        }
        
        private void btnSwitchToMainDesktop_Click(object sender, EventArgs e)
        {
            // The "Default" desktop object is used only to show that desktop and is disposed right
            // after. Settings are saved, and the window is hidden rather than closed so
            // ShowInFront can bring it back.
            using (var defaultDesktop = Desktop.Create("Default"))
            {
                defaultDesktop.Show();
                SaveSettings();
                Hide();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A close request from the user is cancelled, so the user only ever hides this form;
            // other close reasons, such as application exit or shutdown, are let through.
            if (e.CloseReason == CloseReason.UserClosing)
                e.Cancel = true;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Restores from minimized before showing, so the window comes back at normal size and in
        /// front of other windows.
        /// </summary>
        public void ShowInFront()
        {
            WindowState = FormWindowState.Normal;
            EnsureVisibility();
            Show();
            BringToFront();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SwitchToMainDesktopForm));
            titleBarControl = new TitleBarControl();
            btnSwitchToMainDesktop = new Button();
            panelFront = new Panel();
            panelBack = new Panel();
            SuspendLayout();
            // 
            // titleBarControl
            // 
            titleBarControl.BackColor = SystemColors.Window;
            titleBarControl.ControlledForm = this;
            titleBarControl.Dock = DockStyle.Top;
            titleBarControl.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point);
            titleBarControl.ForeColor = Color.FromArgb(48, 48, 48);
            titleBarControl.KeepOnTop = false;
            titleBarControl.Location = new Point(0, 0);
            titleBarControl.Name = "titleBarControl";
            titleBarControl.Size = new Size(420, 30);
            titleBarControl.TabIndex = 2;
            titleBarControl.TakeControl = false;
            // 
            // btnSwitchToMainDesktop
            // 
            btnSwitchToMainDesktop.BackColor = Color.FromArgb(0, 103, 223);
            btnSwitchToMainDesktop.ForeColor = SystemColors.ButtonHighlight;
            btnSwitchToMainDesktop.Location = new Point(90, 52);
            btnSwitchToMainDesktop.Margin = new Padding(4, 3, 4, 3);
            btnSwitchToMainDesktop.Name = "btnSwitchToMainDesktop";
            btnSwitchToMainDesktop.Size = new Size(240, 40);
            btnSwitchToMainDesktop.TabIndex = 0;
            btnSwitchToMainDesktop.Text = "Exit Picture in Picture session";
            btnSwitchToMainDesktop.UseVisualStyleBackColor = false;
            btnSwitchToMainDesktop.Click += btnSwitchToMainDesktop_Click;
            // 
            // panelFront
            // 
            panelFront.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelFront.BackColor = SystemColors.Control;
            panelFront.Location = new Point(10, 35);
            panelFront.Name = "panelFront";
            panelFront.Size = new Size(400, 75);
            panelFront.TabIndex = 4;
            // 
            // panelBack
            // 
            panelBack.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelBack.Location = new Point(0, 35);
            panelBack.Margin = new Padding(0);
            panelBack.Name = "panelBack";
            panelBack.Size = new Size(420, 85);
            panelBack.TabIndex = 4;
            // 
            // SwitchToMainDesktopForm
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = SystemColors.Window;
            ClientSize = new Size(420, 120);
            Controls.Add(btnSwitchToMainDesktop);
            Controls.Add(titleBarControl);
            Controls.Add(panelFront);
            Controls.Add(panelBack);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "SwitchToMainDesktopForm";
            StartPosition = FormStartPosition.Manual;
            Text = "SwitchToMainDesktopForm";
            ResumeLayout(false);
        }
    }
}
