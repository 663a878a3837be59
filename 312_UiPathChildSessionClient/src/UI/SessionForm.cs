/*
 * Hosts a Remote Desktop ActiveX control that connects to a child session on localhost, inside a
 * borderless window with its own title bar. The constructor restores saved window state and wires
 * the title-bar toggles for taking control and staying on top to both the control and the
 * settings. Connect is called after construction: it shows the window, configures the client and
 * starts the connection. Disconnection, fatal errors and most logon errors end in Close, which
 * runs on the UI thread and skips the confirmation prompt. A close started by the user instead
 * asks first, and any close that goes ahead saves settings and disconnects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using AxMSTSCLib;
using Microsoft.Win32;
using MSTSCLib;
using UiPath.ChildSession.Client.Helpers;
using UiPath.Shared;
using UiPath.Robot.Core.Processes;
using UiPath.Shared.Configuration;
using Resources = UiPath.Robot.Core.Properties.Resources;

namespace UiPath.ChildSession.Client.UI
{
    public class SessionForm : ResizableBorderlessForm
    {
        /// <summary>
        /// Client interface taken from the control's OCX; OnAxDisconnected uses it to read the
        /// extended disconnect reason and its text.
        /// </summary>
        private readonly IMsRdpClient7 _rdpClient;
        private readonly IMsRdpClientAdvancedSettings6 _rdpSettings;
        private readonly FormSizeUtils _formSizeUtils;
        /// <summary>
        /// Set only inside Close, so OnFormClosing asks no question for closes the code starts
        /// itself.
        /// </summary>
        private bool _closeWithoutPrompt;
        private PiPProcessObserver _processObserver;
        private IContainer components;
        private TransparentRdc _mstscAx;
        private TitleBarControl titleBarControl;

        /// <summary>
        /// Also true while disposing, so Close does nothing once teardown has begun.
        /// </summary>
        public bool IsClosed => IsDisposed || Disposing;

        private protected override FormSizeUtils FormSizeUtils => _formSizeUtils;

        public SessionForm(PiPProcessObserver processObserver)
        {
            InitSettings("ChildSession.json", false);
            InitializeComponent();
            Text = Resources.ChildSession_Title;
            _processObserver = processObserver;
            _mstscAx.Enabled = false; //initially remote control is disabled

            _rdpClient = _mstscAx.GetOcx() as IMsRdpClient7;
            _rdpSettings = _rdpClient.AdvancedSettings7;

            // Gives FormSizeUtils the width the form has beyond the title bar and the title bar
            // height plus 2 as the extra height; with the designer's 31-pixel title bar at 96 DPI
            // that is 33.
            _formSizeUtils = new FormSizeUtils(this, Width - titleBarControl.Width, titleBarControl.Height + 2);
            _formSizeUtils.SetInitialPosition(_settings.Data.WindowNormalPosition);

            // One saved value drives both: read-only means TakeControl off and the control
            // disabled.
            _mstscAx.Enabled = titleBarControl.TakeControl = !_settings.Data.IsReadOnly;
            // The toggle stores the inverse as IsReadOnly and reapplies it at once, so the choice
            // is kept when settings are saved on close.
            titleBarControl.TakeControl_ValueChanged += (object _, bool on) =>
            {
                _settings.Data.IsReadOnly = !on;
                UpdateAxReadOnly();
            };
            //update ui read only state
            UpdateAxReadOnly();
            
            // TopMost and the saved AlwaysOnTop are set from one value here and kept in step by
            // the toggle handler.
            TopMost = titleBarControl.KeepOnTop = _settings.Data.AlwaysOnTop;
            titleBarControl.KeepOnTop_ValueChanged += (object _, bool on) => TopMost = _settings.Data.AlwaysOnTop = on;

            // This form has no desktop to switch to, so that title-bar button is hidden.
            titleBarControl.HideSwitchToDesktopButton();

            //This window shall not be able to be pinned on the taskbar or to the start menu
            WindowPropertyStore.PreventPinning(Handle);
        }

        /// <summary>
        /// Declared without override, so it hides Form.Close for callers holding a SessionForm; the
        /// work is posted through BeginInvoke so event handlers and other threads can call it.
        /// </summary>
        public void Close()
        {
            // Once the form is disposed or disposing there is nothing to close.
            if (IsClosed) return;
            BeginInvoke(() =>
            {
                // The flag is set in the posted delegate just before base.Close, so only this path
                // skips the prompt.
                _closeWithoutPrompt = true;
                base.Close();
            });
        }

        public void Connect()
        {
            Trace.TraceInformation("ChildSession ConnectAsync");
            Show();
            // Restores the minimized state saved by the last session; otherwise the window opens
            // normal.
            WindowState = _settings.Data.WindowMinimized ? FormWindowState.Minimized : FormWindowState.Normal;

            _mstscAx.Server = "localhost";
            // The "ConnectToChildSession" extended property set to true makes the localhost
            // connection target the child session.
            object connectToChildSession = true;
            (_mstscAx.GetOcx() as IMsRdpExtendedSettings).set_Property("ConnectToChildSession", ref connectToChildSession);

            _rdpSettings.EnableCredSspSupport = true;
            // The remote desktop gets the screen size; with SmartSizing on, the control scales it
            // to the window's current size.
            _mstscAx.DesktopWidth = _formSizeUtils.ScreenSize.Width;
            _mstscAx.DesktopHeight = _formSizeUtils.ScreenSize.Height;
            _rdpSettings.SmartSizing = true;
            _rdpSettings.DisplayConnectionBar = false;
            _rdpSettings.RedirectSmartCards = true;
            // Comma-separated list of add-in DLLs registered for the current user; it is empty
            // when none are found.
            _rdpSettings.PluginDlls = GetInstalledPluginDlls();
            
            _mstscAx.OnLoginComplete += (_, __) => Trace.TraceInformation("ChildSession LoginComplete");
            _mstscAx.OnWarning += (_, e) => Trace.TraceWarning($"ChildSession Warning: {e.warningCode}");
            _mstscAx.OnConnecting += (_, e) => Trace.TraceInformation("ChildSession Connecting");
            _mstscAx.OnConnected += (_, e) => Trace.TraceInformation("ChildSession Connected");
            // A named handler, unlike the others, so Disconnect can detach it before a deliberate
            // disconnect.
            _mstscAx.OnDisconnected += OnAxDisconnected;
            _mstscAx.OnLogonError += (_, e) =>
            {
                // Code -2 is logged as the logon continuing and leaves the form open; every other
                // code is logged as an error and closes.
                if (e.lError != -2)
                {
                    Trace.TraceError($"ChildSession LogonError: {e.lError}");
                    Close();
                }
                else Trace.TraceInformation($"ChildSession Continuing the logon process");
            };
            _mstscAx.OnFatalError += (_, e) =>
            {
                Trace.TraceError($"ChildSession FatalError: {e.errorCode}");
                Close();
            };
            // All handlers are attached before Connect, so events raised while connecting are
            // caught.
            _mstscAx.Connect();
        }

        /// <summary>
        /// Detaches OnAxDisconnected first so the disconnect started here does not log an error and
        /// call Close again during closing. It disconnects only when Connected is nonzero, and any
        /// exception is traced and swallowed so the form still closes.
        /// </summary>
        private void Disconnect()
        {
            try
            {
                _mstscAx.OnDisconnected -= OnAxDisconnected;
                if (_mstscAx.Connected != 0)
                    _mstscAx.Disconnect();
            }
            catch (Exception e){e.Trace();}
        }

        private void OnAxDisconnected(object sender, IMsTscAxEvents_OnDisconnectedEvent e)
        {
            // The extended reason is read from the client, not the event args, and both codes go
            // to GetErrorDescription for readable text.
            ExtendedDisconnectReasonCode extendedReason = _rdpClient.ExtendedDisconnectReason;
            var reason = _rdpClient.GetErrorDescription((uint)e.discReason, (uint)extendedReason);
            Trace.TraceError($"ChildSession Disconnected: {reason}, Reason: {e.discReason}, ExtendedReason {extendedReason}");
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            bool ShouldClose()
            {
                if (_closeWithoutPrompt) return true;
                // While any observed process is still running, a warning line is added and the
                // icon changes from question to warning.
                var message = Resources.ChildSession_AskCloseForm_Message + (_processObserver.AllProcessesClosed ? "" : "\n" + Resources.ChildSession_AskCloseForm_Warning);
                var icon = _processObserver.AllProcessesClosed ? MessageBoxIcon.Question : MessageBoxIcon.Warning;
                return MessageBox.Show(message, Resources.ChildSession_Title, MessageBoxButtons.YesNo, icon) == DialogResult.Yes;
            }

            Trace.TraceInformation($"ChildSession: FormClosing {e.CloseReason}");
            if (ShouldClose())
            {
                SaveSettings();
                Disconnect();
            }
            else
            {
                // Answering No cancels the close, leaving the session connected and settings
                // unsaved.
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
        
        /// <summary>
        /// Applies the saved read-only flag to the control; called from the constructor and from
        /// the take-control toggle.
        /// </summary>
        private void UpdateAxReadOnly()
        {
            //transparent mode allows sessions to be read only
            _mstscAx.IsTransparent = _settings.Data.IsReadOnly;
            _mstscAx.Enabled = !_settings.Data.IsReadOnly;

            //If the control is readonly, it does not get focus and the main window loses focus.
            //We need to keep this window focused because otherwise Studio will hide it's preview as Studio is out of focus
            if (_settings.Data.IsReadOnly) Focus();
        }
        
        /// <summary>
        /// Opens each subkey of the current user's add-ins key and keeps its "Name" value when it
        /// ends in ".dll" in any letter case, keeping the original text. For example, "A.DLL" and
        /// "b.txt" give "A.DLL". A missing key gives an empty string, and on a registry error the
        /// names found so far are still returned.
        /// </summary>
        private string GetInstalledPluginDlls()
        {
            var keyPath = @"Software\Microsoft\Terminal Server Client\Default\AddIns";
            var result = new List<string>();
            try
            {
                using (var addInsKey = Registry.CurrentUser.OpenSubKey(keyPath, false))
                {
                    if (addInsKey != null)
                    {
                        var addInsSubkeys = addInsKey.GetSubKeyNames();
                        foreach (var addInsSubkeyName in addInsSubkeys)
                        {
                            using (var addInsSubkey =  addInsKey.OpenSubKey(addInsSubkeyName, false))
                            {
                                var pathValue = addInsSubkey.GetValue("Name");
                                if (pathValue != null && pathValue.ToString().ToLower().EndsWithOrdinal(".dll"))
                                    result.Add(pathValue.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception e){e.Trace();}

            return string.Join(",", result);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SessionForm));
            _mstscAx = new TransparentRdc();
            titleBarControl = new TitleBarControl();
            ((ISupportInitialize)_mstscAx).BeginInit();
            SuspendLayout();
            // 
            // _mstscAx
            // 
            _mstscAx.Dock = DockStyle.Fill;
            _mstscAx.Enabled = true;
            _mstscAx.IsTransparent = false;
            _mstscAx.Location = new Point(1, 31);
            _mstscAx.Margin = new Padding(0);
            _mstscAx.Name = "_mstscAx";
            _mstscAx.OcxState = (AxHost.State)resources.GetObject("_mstscAx.OcxState");
            _mstscAx.Size = new Size(788, 419);
            _mstscAx.TabIndex = 0;
            // 
            // titleBarControl
            // 
            titleBarControl.BackColor = SystemColors.Window;
            titleBarControl.ControlledForm = this;
            titleBarControl.Dock = DockStyle.Top;
            titleBarControl.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            titleBarControl.ForeColor = Color.FromArgb(48, 48, 48);
            titleBarControl.KeepOnTop = false;
            titleBarControl.Location = new Point(1, 1);
            titleBarControl.Name = "titleBarControl";
            titleBarControl.Padding = new Padding(0, 0, 0, 2);
            titleBarControl.Size = new Size(788, 31);
            titleBarControl.TabIndex = 2;
            titleBarControl.TakeControl = false;
            // 
            // SessionForm
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(790, 451);
            Controls.Add(_mstscAx);
            Controls.Add(titleBarControl);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(640, 480);
            Name = "SessionForm";
            StartPosition = FormStartPosition.Manual;
            ((ISupportInitialize)_mstscAx).EndInit();
            ResumeLayout(false);
        }
    }
}
