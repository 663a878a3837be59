// Stand-in for the Windows Forms wrapper of the Remote Desktop control. No remote desktop runs
// here: Connect only records the connection and raises the control's events in their order,
// Disconnect raises OnDisconnected with the reason of a disconnect asked for by the caller.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using MSTSCLib;

namespace AxMSTSCLib
{
    public class IMsTscAxEvents_OnDisconnectedEvent
    {
        public IMsTscAxEvents_OnDisconnectedEvent(int discReason) => this.discReason = discReason;
        public int discReason;
    }

    public class IMsTscAxEvents_OnWarningEvent
    {
        public IMsTscAxEvents_OnWarningEvent(int warningCode) => this.warningCode = warningCode;
        public int warningCode;
    }

    public class IMsTscAxEvents_OnLogonErrorEvent
    {
        public IMsTscAxEvents_OnLogonErrorEvent(int lError) => this.lError = lError;
        public int lError;
    }

    public class IMsTscAxEvents_OnFatalErrorEvent
    {
        public IMsTscAxEvents_OnFatalErrorEvent(int errorCode) => this.errorCode = errorCode;
        public int errorCode;
    }

    public delegate void IMsTscAxEvents_OnDisconnectedEventHandler(object sender, IMsTscAxEvents_OnDisconnectedEvent e);
    public delegate void IMsTscAxEvents_OnWarningEventHandler(object sender, IMsTscAxEvents_OnWarningEvent e);
    public delegate void IMsTscAxEvents_OnLogonErrorEventHandler(object sender, IMsTscAxEvents_OnLogonErrorEvent e);
    public delegate void IMsTscAxEvents_OnFatalErrorEventHandler(object sender, IMsTscAxEvents_OnFatalErrorEvent e);

    public class AxMsTscAxNotSafeForScripting : Control, ISupportInitialize
    {
        private const int DisconnectReasonLocal = 1;
        private readonly Client _client = new Client();

        public AxHost.State OcxState { get; set; }
        public string Server { get; set; }
        public int DesktopWidth { get; set; }
        public int DesktopHeight { get; set; }
        public short Connected { get; private set; }

        public event EventHandler OnLoginComplete;
        public event IMsTscAxEvents_OnWarningEventHandler OnWarning;
        public event EventHandler OnConnecting;
        public event EventHandler OnConnected;
        public event IMsTscAxEvents_OnDisconnectedEventHandler OnDisconnected;
        public event IMsTscAxEvents_OnLogonErrorEventHandler OnLogonError;
        public event IMsTscAxEvents_OnFatalErrorEventHandler OnFatalError;

        public object GetOcx() => _client;

        public void Connect()
        {
            if (string.IsNullOrEmpty(Server))
                throw new InvalidOperationException("No server to connect to.");
            OnConnecting?.Invoke(this, EventArgs.Empty);
            Connected = 1;
            OnConnected?.Invoke(this, EventArgs.Empty);
            OnLoginComplete?.Invoke(this, EventArgs.Empty);
        }

        public void Disconnect()
        {
            Connected = 0;
            _client.ExtendedDisconnectReason = ExtendedDisconnectReasonCode.exDiscReasonAPIInitiatedDisconnect;
            OnDisconnected?.Invoke(this, new IMsTscAxEvents_OnDisconnectedEvent(DisconnectReasonLocal));
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }

        private class Client : IMsRdpClient7, IMsRdpClientAdvancedSettings6, IMsRdpExtendedSettings
        {
            private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

            public IMsRdpClientAdvancedSettings6 AdvancedSettings7 => this;
            public ExtendedDisconnectReasonCode ExtendedDisconnectReason { get; set; }
            public string GetErrorDescription(uint disconnectReason, uint extendedDisconnectReason) =>
                $"disconnect reason {disconnectReason}, extended reason {(ExtendedDisconnectReasonCode)extendedDisconnectReason}";

            public bool EnableCredSspSupport { get; set; }
            public bool SmartSizing { get; set; }
            public bool DisplayConnectionBar { get; set; }
            public bool RedirectSmartCards { get; set; }
            public string PluginDlls { get; set; }

            public void set_Property(string propertyName, ref object value) => _properties[propertyName] = value;
        }
    }
}
