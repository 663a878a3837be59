using Newtonsoft.Json;
using UiPath.Robot.Core;
using UiPath.Shared.Configuration;

namespace UiPath.Service.Settings
{
    /// <summary>
    /// The robot service's settings. The server connection comes from the environment where it names one,
    /// else from the settings file, where each saved connection is written.
    /// </summary>
    public sealed class RobotSettings : IRobotSettings, ISingleThreadedHostedService
    {
        private readonly string _path;
        private ConnectionSettings _connectionSettings;

        public RobotSettings() : this(Path.Combine(UserConfiguration.ProductFolder, "RobotSettings.json"))
        {
            if (EnvironmentProvidedConnectionSettings.TryCreate(out var environmentSettings))
            {
                _connectionSettings = new ConnectionSettings(environmentSettings);
            }
        }

        public RobotSettings(string path)
        {
            _path = path;
            _connectionSettings = File.Exists(path)
                ? JsonConvert.DeserializeObject<SavedConnection>(File.ReadAllText(path)).ToSettings()
                : new ConnectionSettings();
        }

        public bool LowLevelTracing { get; init; }
        public bool LoginToConsoleDefault { get; init; }
        public TimeSpan SessionCacheDuration { get; init; } = TimeSpan.FromMinutes(1);

        public ConnectionSettings ConnectionSettings
        {
            get => _connectionSettings;
            set
            {
                _connectionSettings = value;
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllText(_path, JsonConvert.SerializeObject(SavedConnection.From(value)));
            }
        }

        Task ISingleThreadedHostedService.StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        Task ISingleThreadedHostedService.StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        private sealed record SavedConnection(string OrchestratorUrl, string MachineKey, string ClientSecret, string BaseServiceUrl)
        {
            public static SavedConnection From(ConnectionSettings settings) =>
                new(settings.OrchestratorUrl, settings.MachineKey, settings.ClientSecret, settings.BaseServiceUrl);

            public ConnectionSettings ToSettings() => new()
            {
                OrchestratorUrl = OrchestratorUrl,
                MachineKey = MachineKey,
                ClientSecret = ClientSecret,
                BaseServiceUrl = BaseServiceUrl,
            };
        }
    }
}
