/*
 * Builds a custom title bar: a logo, a switch button, two toggle switches and three window
 * buttons, laid out in one 15-column table row. The owner sets ControlledForm so the window
 * buttons act on that form. It subscribes to the forwarded click and toggle events, and may hide
 * groups of controls by collapsing their columns. At run time one window message is answered
 * directly instead of by default handling.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UiPath.Robot.Core.Properties;

namespace UiPath.ChildSession.Client.UI
{
    public class TitleBarControl : UserControl
    {
        private Form _controlledForm;

        private IContainer components;
        private ToggleSwitchControl ckbKeepOnTop;
        private ToggleSwitchControl ckbTakeControl;
        private SystemWindowButton lblClose;
        private SystemWindowButton lblMaximize;
        private SystemWindowButton lblMinimize;
        private TransparentTableLayoutPanel tableLayoutPanel1;
        private TransparentPictureBox picLogo;
        private Button btnSwitch;

        public TitleBarControl()
        {
            InitializeComponent();

            // Resources are applied after InitializeComponent so they replace the placeholder
            // texts set there, such as "Switch" and "Take control".
            picLogo.Image = InvariantResources.UiPathPip;

            ckbTakeControl.DisplayText              = Resources.ChildSession_Action_TakeControl;
            ckbTakeControl.ToolTipText              = Resources.ChildSession_Action_TakeControl_Description;

            ckbKeepOnTop.DisplayText                = Resources.ChildSession_Action_KeepOnTop;
            ckbKeepOnTop.ToolTipText                = Resources.ChildSession_Action_KeepOnTop_Description;

            btnSwitch.Text                          = Resources.ChildSession_SwitchToPIPDesktop;
        }

        public Form                ControlledForm
        {
            get => _controlledForm;
            set
            {
                // The chained assignment runs right to left: the field is set first, then each
                // button's ParentForm, so all three buttons share the controlled form.
                lblMinimize.ParentForm = lblMaximize.ParentForm = lblClose.ParentForm = _controlledForm = value;
            }
        }

        public event EventHandler  SwitchButton_Click
        {
            // Forwarded directly to the inner button, so handlers receive that button as sender.
            add { btnSwitch.Click += value; }
            remove { btnSwitch.Click -= value; }
        }

        public event EventHandler<bool>    TakeControl_ValueChanged
        {
            // ValueChanged is raised only on user clicks inside the toggle, not when TakeControl
            // is set from code.
            add => ckbTakeControl.ValueChanged += value;
            remove => ckbTakeControl.ValueChanged -= value;
        }

        public bool                        TakeControl
        {
            get => ckbTakeControl.Checked;
            set => ckbTakeControl.Checked = value;
        }

        public event EventHandler<bool>    KeepOnTop_ValueChanged
        {
            add => ckbKeepOnTop.ValueChanged += value;
            remove => ckbKeepOnTop.ValueChanged -= value;
        }

        public bool                        KeepOnTop
        {
            get => ckbKeepOnTop.Checked;
            set => ckbKeepOnTop.Checked = value;
        }

        /// <summary>
        /// Hides everything except the logo and the keep-on-top toggle. Each control sits in an odd
        /// column followed by a fixed spacer, so both widths are zeroed along with the control's
        /// visibility.
        /// </summary>
        public void HideButtons()
        {
            HideSwitchToDesktopButton();
            HideTakeControlButton();

            tableLayoutPanel1.ColumnStyles[9].Width = 0;
            tableLayoutPanel1.ColumnStyles[10].Width = 0;
            lblMinimize.Visible = false;

            tableLayoutPanel1.ColumnStyles[11].Width = 0;
            tableLayoutPanel1.ColumnStyles[12].Width = 0;
            lblMaximize.Visible = false;

            tableLayoutPanel1.ColumnStyles[13].Width = 0;
            tableLayoutPanel1.ColumnStyles[14].Width = 0;
            lblClose.Visible = false;
        }

        public void HideSwitchToDesktopButton()
        {
            // Column 3 holds the switch button and column 4 the 8-pixel spacer after it.
            tableLayoutPanel1.ColumnStyles[3].Width = 0;
            tableLayoutPanel1.ColumnStyles[4].Width = 0;
            btnSwitch.Visible = false;
        }

        public void HideTakeControlButton()
        {
            // Column 5 holds the take-control toggle and column 6 its spacer.
            tableLayoutPanel1.ColumnStyles[5].Width = 0;
            tableLayoutPanel1.ColumnStyles[6].Width = 0;
            ckbTakeControl.Visible = false;
        }
        
        protected override void WndProc(ref Message m)
        {
            // The LicenseManager check keeps default handling in the designer; at run time message
            // 0x84 gets a result of -1 and base handling is skipped.
            if (0x84 == m.Msg && LicenseUsageMode.Designtime != LicenseManager.UsageMode)
            {
                m.Result = (IntPtr)(-1);
                return;
            }
            
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Column styles alternate auto-sized control columns with fixed spacers of 16 or 8 pixels,
        /// and column 2 takes all remaining width. The Hide methods depend on these column indexes.
        /// </summary>
        private void InitializeComponent()
        {
            this.ckbKeepOnTop = new ToggleSwitchControl();
            this.ckbTakeControl = new ToggleSwitchControl();
            this.lblMaximize = new SystemWindowButton();
            this.lblMinimize = new SystemWindowButton();
            this.lblClose = new SystemWindowButton();
            this.tableLayoutPanel1 = new TransparentTableLayoutPanel();
            this.picLogo = new TransparentPictureBox();
            this.btnSwitch = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)this.picLogo).BeginInit();
            this.SuspendLayout();

            this.picLogo.Anchor = AnchorStyles.None;
            this.picLogo.Location = new Point(19, 9);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new Size(171, 16);
            this.picLogo.SizeMode = PictureBoxSizeMode.StretchImage;
            this.picLogo.TabIndex = 7;
            this.picLogo.TabStop = false;

            this.btnSwitch.Dock = DockStyle.Right;
            this.btnSwitch.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
            this.btnSwitch.Location = new Point(350, 3);
            this.btnSwitch.Margin = new Padding(4, 3, 4, 5);
            this.btnSwitch.Name = "btnSwitch";
            this.btnSwitch.Size = new Size(120, 27);
            this.btnSwitch.TabIndex = 6;
            this.btnSwitch.Text = "Switch";

            this.ckbKeepOnTop.BackColor = Color.Transparent;
            this.ckbKeepOnTop.Checked = false;
            this.ckbKeepOnTop.DisplayText = "Keep on top";
            this.ckbKeepOnTop.Dock = DockStyle.Right;
            this.ckbKeepOnTop.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
            this.ckbKeepOnTop.Location = new Point(400, 3);
            this.ckbKeepOnTop.Name = "ckbKeepOnTop";
            this.ckbKeepOnTop.Size = new Size(60, 29);
            this.ckbKeepOnTop.TabIndex = 5;
            this.ckbKeepOnTop.ToolTipText = null;

            this.ckbTakeControl.BackColor = Color.Transparent;
            this.ckbTakeControl.Checked = false;
            this.ckbTakeControl.DisplayText = "Take control";
            this.ckbTakeControl.Dock = DockStyle.Right;
            this.ckbTakeControl.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
            this.ckbTakeControl.Location = new Point(450, 3);
            this.ckbTakeControl.Name = "ckbTakeControl";
            this.ckbTakeControl.Size = new Size(60, 29);
            this.ckbTakeControl.TabIndex = 4;
            this.ckbTakeControl.ToolTipText = null;

            this.lblMinimize.AutoSize = true;
            this.lblMinimize.ColdForeColor = Color.FromArgb(138, 151, 160);
            this.lblMinimize.Dock = DockStyle.Right;
            this.lblMinimize.Font = new Font("Marlett", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblMinimize.ForeColor = Color.FromArgb(138, 151, 160);
            this.lblMinimize.HotForeColor = Color.FromArgb(158, 171, 180);
            this.lblMinimize.Location = new Point(500, 0);
            this.lblMinimize.Margin = new Padding(3, 0, 0, 0);
            this.lblMinimize.Name = "lblMinimize";
            this.lblMinimize.ParentForm = null;
            this.lblMinimize.Role = SystemWindowButtonRole.Minimize;
            this.lblMinimize.Size = new Size(23, 35);
            this.lblMinimize.TabIndex = 2;
            this.lblMinimize.Text = "0";
            this.lblMinimize.TextAlign = ContentAlignment.MiddleCenter;

            this.lblMaximize.AutoSize = true;
            this.lblMaximize.ColdForeColor = Color.FromArgb(138, 151, 160);
            this.lblMaximize.Dock = DockStyle.Right;
            this.lblMaximize.Font = new Font("Marlett", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblMaximize.ForeColor = Color.FromArgb(138, 151, 160);
            this.lblMaximize.HotForeColor = Color.FromArgb(158, 171, 180);
            this.lblMaximize.Location = new Point(534, 0);
            this.lblMaximize.Margin = new Padding(3, 0, 0, 0);
            this.lblMaximize.Name = "lblMaximize";
            this.lblMaximize.ParentForm = null;
            this.lblMaximize.Role = SystemWindowButtonRole.MaximizeOrRestore;
            this.lblMaximize.Size = new Size(23, 35);
            this.lblMaximize.TabIndex = 1;
            this.lblMaximize.Text = "1";
            this.lblMaximize.TextAlign = ContentAlignment.MiddleCenter;

            this.lblClose.AutoSize = true;
            this.lblClose.ColdForeColor = Color.FromArgb(138, 151, 160);
            this.lblClose.Dock = DockStyle.Right;
            this.lblClose.Font = new Font("Marlett", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblClose.ForeColor = Color.FromArgb(138, 151, 160);
            this.lblClose.HotForeColor = Color.FromArgb(158, 171, 180);
            this.lblClose.Location = new Point(568, 0);
            this.lblClose.Margin = new Padding(3, 0, 0, 0);
            this.lblClose.Name = "lblClose";
            this.lblClose.ParentForm = null;
            this.lblClose.Role = SystemWindowButtonRole.Close;
            this.lblClose.Size = new Size(23, 35);
            this.lblClose.TabIndex = 0;
            this.lblClose.Text = "r";
            this.lblClose.TextAlign = ContentAlignment.MiddleCenter;

            this.tableLayoutPanel1.ColumnCount = 15;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 16F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 8F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 8F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 16F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 8F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 8F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 8F));
            this.tableLayoutPanel1.Controls.Add(this.picLogo, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnSwitch, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.ckbTakeControl, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.ckbKeepOnTop, 7, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblMinimize, 9, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblMaximize, 11, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblClose, 13, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(599, 35);
            this.tableLayoutPanel1.TabIndex = 7;

            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.ForeColor = Color.FromArgb(48, 48, 48);
            this.Name = "TitleBarControl";
            this.Size = new Size(599, 35);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)this.picLogo).EndInit();
            this.ResumeLayout(false);
        }
    }
}
