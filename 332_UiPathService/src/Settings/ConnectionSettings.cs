namespace UiPath.Service.Settings
{
    /// <summary>
    /// The saved server connection of the robot settings; changed as a whole with <c>with</c>.
    /// </summary>
    public sealed record ConnectionSettings : IConnectionSettings
    {
        public ConnectionSettings() { }

        public ConnectionSettings(IConnectionSettings settings)
        {
            MachineKey = settings.MachineKey;
            OrchestratorUrl = settings.OrchestratorUrl;
            ClientSecret = settings.ClientSecret;
            PreIssuedMachineAccessToken = settings.PreIssuedMachineAccessToken;
            ApiVersionsOverride = settings.ApiVersionsOverride;
            BaseServiceUrl = settings.BaseServiceUrl;
            OneShotSettings = settings.OneShotSettings;
        }

        public string MachineKey { get; set; }
        public string OrchestratorUrl { get; set; }
        public string ConnectionString { get; set; }
        public string OfflineProcessesFeed { get; init; }
        public string OfflineProcessesFeedApiKey { get; init; }
        public string OfflineActivitiesFeed { get; init; }
        public string BaseServiceUrl { get; set; }
        public string DefaultBaseServiceUrl { get; init; }
        public bool AutoSignIn { get; init; }
        public bool EnforceDefaultServiceUrl { get; init; }
        public string ClientSecret { get; set; }
        public string PreIssuedMachineAccessToken { get; init; }
        public string ApiVersionsOverride { get; init; }
        public IOneShotSettings OneShotSettings { get; init; }
    }
}
