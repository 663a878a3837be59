/*
 * Shows a live, periodically refreshed screenshot of another desktop in a borderless window, with
 * a title-bar button that switches to that desktop. OnLoad starts a capture loop on its own
 * AsyncContextThread. The loop attaches to the desktop, takes bitmaps and hands each one to the
 * preview box through the supplied scheduler. It paces itself by capture cost unless an
 * environment variable sets a fixed pause. Closing cancels the shared token source, which wakes
 * and stops the loop, then saves settings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Nito.AsyncEx;
using UiPath.ChildSession.Client.Helpers;
using UiPath.Robot.Core;
using UiPath.Shared;
using UiPath.Shared.Threading;
using Resources = UiPath.Robot.Core.Properties.Resources;
using Task = System.Threading.Tasks.Task;

namespace UiPath.ChildSession.Client.UI
{
    public class SwitchDesktopForm : ResizableBorderlessForm
    {
        private readonly Desktop _desktop;
        private readonly IChildSessionService _childSessionService;
        /// <summary>
        /// Scheduler the loop uses to swap the preview image on the thread that owns previewBox.
        /// </summary>
        private readonly System.Threading.Tasks.TaskScheduler _scheduler;
        private readonly SecondaryDesktopPreview _previewService = new SecondaryDesktopPreview();
        private readonly CancellationTokenSource _ctsStopPreview = new CancellationTokenSource();
        private readonly FormSizeUtils _formSizeUtils;
        /// <summary>
        /// Zero when the variable is absent or not an integer; zero or less selects the adaptive
        /// pause.
        /// </summary>
        private readonly int _configSleepMsec;
        private readonly AsyncContextThread _previewThread = new AsyncContextThread();
        private IContainer components;
        private PictureBox previewBox;
        private TitleBarControl titleBarControl;

        public bool IsClosed => IsDisposed || Disposing;

        private protected override FormSizeUtils FormSizeUtils => _formSizeUtils;

        public SwitchDesktopForm(Desktop desktop, IChildSessionService childSessionService, System.Threading.Tasks.TaskScheduler scheduler)
        {
            _desktop = desktop;
            _childSessionService = childSessionService;
            _scheduler = scheduler;
            if (int.TryParse(Environment.GetEnvironmentVariable("UIPATH_PIP2_PREVIEW_SLEEP_MSEC"), out var sleep))
                _configSleepMsec = sleep;
            InitSettings("SecondaryDesktop_v2.json", false);
            InitializeComponent();
            
            // Extra width and height are the form size minus the preview box, so the title bar and
            // border count as chrome.
            _formSizeUtils = new FormSizeUtils(this, Width - previewBox.Width, Height - previewBox.Height);
            _formSizeUtils.SetInitialPosition(_settings.Data.WindowNormalPosition);

            titleBarControl.SwitchButton_Click += (_, _) => SwitchToDesktop();
            TopMost = titleBarControl.KeepOnTop = _settings.Data.AlwaysOnTop;
            titleBarControl.KeepOnTop_ValueChanged += (_, on) => TopMost = _settings.Data.AlwaysOnTop = on;
            titleBarControl.HideTakeControlButton();

            //This window shall not be able to be pinned on the taskbar or to the start menu
            WindowPropertyStore.PreventPinning(Handle);
        }

        protected override void OnLoad(EventArgs e)
        {
            var ct = _ctsStopPreview.Token;
            _previewThread.Scheduler().Run(async () =>
                {
                    // SetThreadDesktop acts on the calling thread and fails for a thread that owns
                    // windows, so capture runs on this dedicated thread and attaches before any
                    // capture.
                    Win32DesktopApi.SetThreadDesktop(_desktop.Handle);
                    Thread.CurrentThread.Name = "SecondaryDesktopPreview";
                    var timer = new Stopwatch();

                    while (!ct.IsCancellationRequested)
                    {
                        // While minimized, nothing is captured; the loop checks every 100 ms and
                        // wakes early if cancelled.
                        if (WindowState == FormWindowState.Minimized)
                        {
                            ct.WaitHandle.WaitOne(100); //once form is minimized, take screenshots less frequently
                            continue;
                        }

                        timer.Restart();
                        var previewBitmap = _previewService.GetPreviewBitmap(ct);
                        // A bitmap finished after cancellation is disposed instead of shown, since
                        // the form is closing.
                        if (ct.IsCancellationRequested)
                        {
                            previewBitmap.Dispose();
                            break;
                        }

                        // The old image is disposed only when its replacement is assigned, so the
                        // picture box always owns exactly the bitmap it displays.
                        await _scheduler.Run(() =>
                        {
                            previewBox.Image?.Dispose();
                            previewBox.Image = previewBitmap;
                        });

                        var elapsedTime = (int)timer.ElapsedMilliseconds;
                        // The adaptive pause is five times the capture time plus 500 ms; a 40 ms
                        // capture gives 5*40+500 = 700 ms. A positive configured value replaces
                        // the formula entirely.
                        var sleepTime = _configSleepMsec > 0 ? _configSleepMsec : (5 * elapsedTime + 500); //5 is determined to be the ratio of the execution time to sleep time (1/5 = 20% cpu max)
                        ct.WaitHandle.WaitOne(sleepTime);
                    }
                })
                .TraceError();
        }

        /// <summary>
        /// async void, so every failure is caught here, traced and shown to the user. The desktop
        /// is shown only after the service call completes without error.
        /// </summary>
        private async void SwitchToDesktop()
        {
            try
            {
                await _childSessionService.ShowSwitchDesktopForm();
                _desktop.Show();
            }
            catch (Exception e)
            {
                e.Trace();
                MessageBox.Show(Resources.ChildSession_SwitchToPIPDesktopFailed + Environment.NewLine + e.Message, Resources.ChildSession_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            Trace.TraceInformation($"SecondaryDesktop: FormClosing {e.CloseReason}");
            // Cancel wakes the loop from its waits. The token source is disposed only after the loop
            // ends, because the loop still reads its wait handle; the UI thread does not block on it.
            _ctsStopPreview.Cancel();
            _previewThread.JoinAsync().ContinueWith(_ => _ctsStopPreview.Dispose());
            // This form never cancels closing, so settings are saved on every close.
            SaveSettings();
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SwitchDesktopForm));
            previewBox = new PictureBox();
            titleBarControl = new TitleBarControl();
            ((ISupportInitialize)previewBox).BeginInit();
            SuspendLayout();
            // 
            // previewBox
            // 
            previewBox.Dock = DockStyle.Fill;
            previewBox.Location = new Point(1, 32);
            previewBox.Margin = new Padding(0);
            previewBox.Name = "previewBox";
            previewBox.Size = new Size(788, 418);
            previewBox.SizeMode = PictureBoxSizeMode.StretchImage;
            previewBox.TabIndex = 0;
            previewBox.TabStop = false;
            // 
            // titleBarControl
            // 
            titleBarControl.BackColor = SystemColors.Window;
            titleBarControl.ControlledForm = this;
            titleBarControl.Dock = DockStyle.Top;
            titleBarControl.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point);
            titleBarControl.ForeColor = Color.FromArgb(48, 48, 48);
            titleBarControl.KeepOnTop = false;
            titleBarControl.Location = new Point(1, 1);
            titleBarControl.Name = "titleBarControl";
            titleBarControl.Padding = new Padding(0, 0, 0, 2);
            titleBarControl.Size = new Size(788, 31);
            titleBarControl.TabIndex = 2;
            titleBarControl.TakeControl = false;
            // 
            // SwitchDesktopForm
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(790, 451);
            Controls.Add(previewBox);
            Controls.Add(titleBarControl);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(640, 480);
            Name = "SwitchDesktopForm";
            StartPosition = FormStartPosition.Manual;
            ((ISupportInitialize)previewBox).EndInit();
            ResumeLayout(false);
        }
    }
}
