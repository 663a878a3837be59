using System.Diagnostics;
using UiPath.Models.Service;
using UiPath.Robot.Core;
using UiPath.Service.Api;
using UiPath.Service.Api.Configuration;
using UiPath.Service.Orchestrator;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.Settings;
using LogLevel = UiPath.Models.LogLevel;

namespace UiPath.Service.Core
{
    /// <summary>
    /// The robot's settings operations for its users' clients: the server connection through the
    /// server controller and the robot settings, and the level of the robot's traces.
    /// </summary>
    public sealed class SettingsOperations : ISettingsOperations
    {
        private readonly IOrchestratorController _controller;
        private readonly IOrchestratorState _state;
        private readonly IRobotSettings _settings;
        private LogLevel _logLevel = LogLevel.Info;

        public SettingsOperations(IOrchestratorController controller, IOrchestratorState state, IRobotSettings settings)
        {
            _controller = controller;
            _state = state;
            _settings = settings;
        }

        /// <summary>Refused while jobs run.</summary>
        public Task DisconnectFromServer(Message message = null) => _controller.DisconnectFromServer(RunningJobHandling.Cancel);

        public Task<string> GetOrchestratorUrl() => Task.FromResult(_settings.ConnectionSettings?.OrchestratorUrl);

        public async Task<bool> ConnectToServer(ConnectToServerParameters parameters, CancellationToken ct = default)
        {
            await _controller.ConnectToServer(new ConnectionInfo(parameters.MachineKey, parameters.OrchestratorUrl), ct);
            return _state.IsConnected();
        }

        public Task<string> GetMachineKey() => Task.FromResult(_settings.ConnectionSettings?.MachineKey);

        public Task<LogLevel> GetLogLevel() => Task.FromResult(_logLevel);

        public Task SetLogLevel(SetValueParameters<LogLevel> parameters)
        {
            _logLevel = parameters.Value;
            TraceUtils.SetTraceFilter(_logLevel switch
            {
                LogLevel.Trace or LogLevel.Verbose or LogLevel.Debug => SourceLevels.All,
                LogLevel.Info or LogLevel.Success => SourceLevels.Information,
                LogLevel.Warn => SourceLevels.Warning,
                LogLevel.Error => SourceLevels.Error,
                LogLevel.FatalError or LogLevel.Fatal => SourceLevels.Critical,
                _ => SourceLevels.Off,
            });
            return Task.CompletedTask;
        }

        /// <summary>Every user of this machine may.</summary>
        public Task<bool> IsCurrentUserAllowedToConnect() => Task.FromResult(true);
    }
}
