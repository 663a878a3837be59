/*
 * Shows a text label beside a switch image and flips a Checked flag when the control, its label or
 * its image is clicked. Changing Checked starts a 20 ms timer that steps the image one frame at a
 * time toward frame 0 (off) or frame 3 (on). Reversing during the animation just changes the
 * direction of travel. Only clicks raise ValueChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace UiPath.ChildSession.Client.UI
{
    public class ToggleSwitchControl : UserControl
    {
        private IContainer components;
        private PictureBox lblImage;
        private Label lblText;
        private Timer timerAnimations;
        private ToolTip toolTip;

        public ToggleSwitchControl()
        {
            InitializeComponent();

            // Needed because CurrentFrameIndex starts at 0 and its setter ignores equal values, so
            // frame 0 would otherwise never be assigned.
            lblImage.Image = InvariantResources.Toggle0;
        }

        public string DisplayText
        {
            get { return lblText.Text; }
            set
            {
                lblText.Text = value;
                // Resizes the control to fit: text measuring 70 pixels plus the 36-pixel image
                // gives a width of 106.
                lblText.Width = TextRenderer.MeasureText(lblText.Text, lblText.Font).Width;
                Width = lblText.Width + lblImage.Width;
            }
        }

        private string _toolTipText;

        public string ToolTipText
        {
            get => _toolTipText;
            set
            {
                _toolTipText = value;
                // Set on the control and on both children so the tip appears wherever the mouse
                // rests.
                toolTip.SetToolTip(this, value);
                toolTip.SetToolTip(lblImage, value);
                toolTip.SetToolTip(lblText, value);
            }
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                _checked = value;
                
                // Setting Checked from code updates the animation but does not raise ValueChanged.
                ManifestAnimation();
            }
        }

        public event EventHandler<bool> ValueChanged;

        private void Anything_Click(Object sender, EventArgs e)
        {
            ToggleValue();
        }

        private void ToggleValue()
        {
            Checked = !Checked;
            // Raised after the new value is stored, and it passes that new value.
            ValueChanged?.Invoke(this, Checked);
        }

        private void ManifestAnimation()
        {
            // The timer runs only while the current frame differs from the goal frame.
            timerAnimations.Enabled = AnimationVersor != 0;
        }

        private const int FrameIndexToggleOff = 0;
        private const int FrameIndexToggleOn = 3;

        private int GoalFrameIndex => _checked ? FrameIndexToggleOn : FrameIndexToggleOff;

        private int _currentFrameIndex;
        private bool _checked;

        private int CurrentFrameIndex
        {
            get { return _currentFrameIndex; }
            set
            {
                if (_currentFrameIndex == value)
                    return;

                lblImage.Image = Frames[_currentFrameIndex = value];
            }
        }

        private void timerAnimations_Tick(Object sender, EventArgs e)
        {
            var newIndex = CurrentFrameIndex + AnimationVersor;

            // Assigns the frame, then checks it against the goal. Turning on from frame 0 shows
            // frames 1, 2 and 3 on successive ticks and stops at 3. If Checked flips back at frame
            // 2, the next tick moves to frame 1.
            if (GoalFrameIndex == (CurrentFrameIndex = newIndex))
                timerAnimations.Enabled = false;
        }

        /// <summary>
        /// The sign of the remaining distance: +1, -1 or 0.
        /// </summary>
        private int AnimationVersor => Math.Sign(GoalFrameIndex - CurrentFrameIndex);

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.timerAnimations = new Timer(this.components);
            this.lblText = new Label();
            this.lblImage = new PictureBox();
            this.toolTip = new ToolTip(this.components);
            ((ISupportInitialize)this.lblImage).BeginInit();
            this.SuspendLayout();

            this.timerAnimations.Interval = 20;
            this.timerAnimations.Tick += new EventHandler(this.timerAnimations_Tick);

            this.lblText.Anchor = AnchorStyles.Left;
            this.lblText.Location = new Point(36, 0);
            this.lblText.Name = "lblText";
            this.lblText.Size = new Size(67, 28);
            this.lblText.TabIndex = 1;
            this.lblText.TextAlign = ContentAlignment.MiddleLeft;
            this.lblText.Click += new EventHandler(this.Anything_Click);

            this.lblImage.Anchor = AnchorStyles.Left;
            this.lblImage.Location = new Point(0, 6);
            this.lblImage.Name = "lblImage";
            this.lblImage.Size = new Size(36, 18);
            this.lblImage.SizeMode = PictureBoxSizeMode.StretchImage;
            this.lblImage.TabIndex = 0;
            this.lblImage.TabStop = false;
            this.lblImage.Click += new EventHandler(this.Anything_Click);

            this.BackColor = Color.Transparent;
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.lblImage);
            this.Name = "ToggleSwitchControl";
            this.Size = new Size(110, 30);
            this.Click += new EventHandler(this.Anything_Click);
            ((ISupportInitialize)this.lblImage).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Order matters: index 0 is the off image and index 3 the on image, matching the two frame
        /// constants.
        /// </summary>
        private static readonly Bitmap[] Frames = 
        {
            InvariantResources.Toggle0,
            InvariantResources.Toggle1,
            InvariantResources.Toggle2,
            InvariantResources.Toggle3,
        };
    }
}
