/*
 * Backs the settings dialog: it reads the Orchestrator URL, machine key and log level from the
 * service, connects or disconnects on request, and keeps a saved list of past connections. Every
 * robot status change triggers a fresh read, after which the derived flags and button text are
 * re-announced and command availability is re-queried. The busy-command scope marks a connect or
 * disconnect in progress, which makes ReadOnlySettings and CanConnectOrDisconnect false. A tracing
 * level picked by the user wins over later reads and is sent only when SaveTracingLevel runs, and
 * OnClose must be called to drop the status subscription.
 */
namespace UiPath.Agent
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using UiPath.Agent.Models;
    using UiPath.CoreIpc;
    using UiPath.Models;
    using UiPath.Service.Api;
    using UiPath.Shared.Threading;

    public class SettingsDialogViewModel : ObservableObject
    {
        /// <summary>
        /// Format for the resource keys that label each LogLevel value, e.g. LogLevel_Info.
        /// </summary>
        private const string LogLevelKeyFormat = "LogLevel_{0}";

        private readonly ISettingsOperations _proxy;
        private readonly IRobotProxy _robotProxy;
        private readonly IDisplayMessage _displayMessage;
        private readonly IBusyExecuteCommand _busyExecuteCmd;
        private readonly IConnectionHistory _connectionHistory;

        private string _orchestratorUrl;
        private string _machineKey;
        private LogLevel _tracingLevel = LogLevel.Info;
        /// <summary>
        /// Set once the user changes the level and never reset; it stops later refreshes from
        /// overwriting that choice and enables saving.
        /// </summary>
        private bool _tracingLevelChanged;

        private RelayAsyncCommand _connectDisconnectCommand;
        private RelayCommand _closeCommand;
        private RelayCommand _clearHistoryCommand;
        private RelayCommand _removeFromHistoryCommand;

        public IRobotStatusInfo RobotInfo { get; }

        public SettingsDialogViewModel(
            ISettingsOperations proxy,
            IRobotProxy robotProxy,
            IRobotStatusInfo robotInfo,
            IDisplayMessage displayMessage,
            IBusyExecuteCommand busyExecuteCmd,
            IConnectionHistory connectionHistory)
        {
            _proxy = proxy;
            _robotProxy = robotProxy;
            _displayMessage = displayMessage;
            _busyExecuteCmd = busyExecuteCmd;
            _connectionHistory = connectionHistory;

            // History is loaded from the agent settings before the first refresh, so the service's
            // current connection is merged into it.
            _connectionHistory.Deserialize(AgentSettings.ConnectionHistory);

            RobotInfo = robotInfo;
            _robotProxy.RobotStatusChanged += RefreshConnectionInfo;
            // The handler ignores its argument, so null is passed to do the first read.
            RefreshConnectionInfo(null);
        }

        public void OnClose()
        {
            _robotProxy.RobotStatusChanged -= RefreshConnectionInfo;
        }

        public bool IsServiceAvailable => RobotInfo.IsServiceAvailable;

        /// <summary>
        /// True when the service is reachable, the robot is connected and nothing is executing;
        /// e.g. an idle connected robot shows locked fields, while a disconnected one leaves them
        /// editable.
        /// </summary>
        public bool ReadOnlySettings => IsServiceAvailable && !RobotInfo.IsDisconnected && !_busyExecuteCmd.IsExecuting;

        public bool CanConnectOrDisconnect => IsServiceAvailable && !_busyExecuteCmd.IsExecuting;

        public string ConnectButtonText => RobotInfo.IsDisconnected
                ? Properties.Resources.SettingsDialog_Button_Connect
                : Properties.Resources.SettingsDialog_Button_Disconnect;

        public string OrchestratorUrl
        {
            get => _orchestratorUrl;
            set
            {
                if (_orchestratorUrl != value)
                {
                    _orchestratorUrl = value;
                    OnPropertyChanged(nameof(OrchestratorUrl));
                }
            }
        }

        public string MachineKey
        {
            get => _machineKey;
            set
            {
                if (_machineKey != value)
                {
                    _machineKey = value;
                    OnPropertyChanged(nameof(MachineKey));
                }
            }
        }

        public IReadOnlyCollection<ConnectionEntry> ConnectionEntries => _connectionHistory.Entries;

        public IEnumerable<DisplayedEnumEntry<LogLevel>> LogLevelValues => DisplayedEnumEntry<LogLevel>.GetAll(LogLevelKeyFormat);

        public LogLevel TracingLevel
        {
            get => _tracingLevel;
            set
            {
                if (_tracingLevel != value)
                {
                    _tracingLevel = value;
                    _tracingLevelChanged = true;
                    OnPropertyChanged(nameof(TracingLevel));
                }
            }
        }

        public RelayAsyncCommand ConnectDisconnectCommand =>
            _connectDisconnectCommand ?? (_connectDisconnectCommand = new RelayAsyncCommand(
                _displayMessage,
                param => ConnectOrDisconnect(),
                param => CanConnectOrDisconnect,
                true));

        internal async Task ConnectOrDisconnect()
        {
            // The busy scope covers the whole operation and ends on dispose even when the call
            // fails.
            using(_busyExecuteCmd.StartExecute())
            {
                var oldState = RobotInfo.StateName;
                try
                {
                    if (RobotInfo.IsDisconnected)
                    {
                        RobotInfo.SetState(Properties.Resources.ServiceStateViewModel_StateName_Connecting);
                        await _proxy.ConnectToServer(new ConnectToServerParameters(OrchestratorUrl, MachineKey));
                    }
                    else
                    {
                        RobotInfo.SetState(Properties.Resources.ServiceStateViewModel_StateName_Disconnecting);
                        await _proxy.DisconnectFromServer();
                    }
                }
                catch
                {
                    // On failure the state name shown before the attempt is restored, e.g.
                    // Connecting reverts to the prior value, and the exception goes on to the
                    // caller.
                    RobotInfo.SetState(oldState);
                    throw;
                }
            }
        }

        public RelayCommand CloseCommand =>
            _closeCommand ?? (_closeCommand = new RelayCommand(
                _displayMessage,
                param => CloseWindow(param as Window)));

        private void CloseWindow(Window window)
        {
            window?.Close();
        }

        public RelayCommand ClearHistoryCommand =>
            _clearHistoryCommand ?? (_clearHistoryCommand = new RelayCommand(
                _displayMessage,
                param => ClearHistory(),
                param => RobotInfo.IsDisconnected));

        private void ClearHistory()
        {
            if (_displayMessage.ShowQuestion(Properties.Resources.ClearHistoryQuestion, "ClearHistoryConfirmationMessageBox"))
            {
                _connectionHistory.Clear();
                OnPropertyChanged(nameof(ConnectionEntries));
            }
        }

        public RelayCommand RemoveFromHistoryCommand =>
            _removeFromHistoryCommand ?? (_removeFromHistoryCommand = new RelayCommand(
                _displayMessage,
                param => RemoveFromHistory(param as ConnectionEntry),
                param => RobotInfo.IsDisconnected));

        private void RemoveFromHistory(ConnectionEntry entry)
        {
            // The question names the entry's URL, and removal happens only after the user
            // confirms.
            var str = string.Format(Properties.Resources.RemoveFromHistoryQuestion, entry.OrchestratorUrl);
            if (_displayMessage.ShowQuestion(str, "RemoveFromHistoryConfirmationMessageBox"))
            {
                _connectionHistory.Remove(entry);
                OnPropertyChanged(nameof(ConnectionEntries));
            }
        }

        private void RefreshConnectionInfo(RobotStatusChangedEventArgs args)
        {
            // The event handler cannot await, so the task is handed to TraceError instead.
            RefreshConnectionInfoAsync().TraceError();
        }

        internal async Task RefreshConnectionInfoAsync()
        {
            // Values start empty so that a failed read clears the fields. The calls run in order,
            // so if the key read fails after the URL read, the URL is kept and the key is shown
            // empty.
            var orchestratorUrl = string.Empty;
            var machineKey = string.Empty;
            LogLevel? tracingLevel = null;
            try
            {
                orchestratorUrl = await _proxy.GetOrchestratorUrl();
                machineKey = await _proxy.GetMachineKey();
                var l = await _proxy.GetLogLevel();
                tracingLevel = l;
                // Only a complete pair of URL and key is recorded in history.
                if (!string.IsNullOrEmpty(machineKey) && !string.IsNullOrEmpty(orchestratorUrl))
                    _connectionHistory.AddOrUpdate(new ConnectionEntry(orchestratorUrl, machineKey));
                
                OnPropertyChanged(nameof(ConnectionEntries));
            }
            catch (Exception e)
            {
                Trace.TraceError("Get settings from service failed, reason " + e.ToString());
            }

            OrchestratorUrl = orchestratorUrl;
            MachineKey = machineKey;
            OnPropertyChanged(nameof(IsServiceAvailable));
            OnPropertyChanged(nameof(ReadOnlySettings));
            OnPropertyChanged(nameof(CanConnectOrDisconnect));
            OnPropertyChanged(nameof(ConnectButtonText));
            // The service's level replaces the shown one only if the user has not changed it and
            // the read succeeded.
            if (!_tracingLevelChanged && tracingLevel != null)
            {
                _tracingLevel = tracingLevel.Value;
                OnPropertyChanged(nameof(TracingLevel));
            }
            // Forces WPF to re-evaluate every command's CanExecute, since the flags those commands
            // read have just changed.
            CommandManager.InvalidateRequerySuggested();
        }

        public void ChangeConnection(ConnectionEntry entry)
        {
            // Only the machine key is copied from the chosen entry.
            MachineKey = entry.MachineKey;
            OnPropertyChanged(nameof(MachineKey));
        }

        public void SaveTracingLevel()
        {
            if (!_tracingLevelChanged)
                return;

            try
            {
                // Task.Run moves the call off the UI synchronization context, and Wait blocks
                // until it finishes so the level is sent before the window closes. Failures arrive
                // wrapped in AggregateException and are only traced.
                Task.Run(() => _proxy.SetLogLevel(new SetValueParameters<LogLevel>(_tracingLevel)))
                    .Wait();
            }
            catch (Exception e)
            {
                Trace.TraceError("Failed save tracing level, " + e.ToString());
            }
        }

        public void SaveConnectionHistory()
        {
            AgentSettings.SaveConnectionHistory(_connectionHistory.Serialize());
        }

        internal void ConnectIfPossible()
        {
            // Connects only from the disconnected state and only when the command allows it, e.g.
            // not while another operation is running.
            if (RobotInfo.IsDisconnected && ConnectDisconnectCommand.CanExecute(null))
                ConnectDisconnectCommand.Execute(null);
        }
    }
}
