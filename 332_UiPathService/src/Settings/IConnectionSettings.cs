namespace UiPath.Service.Settings
{
    /// <summary>
    /// Where the service takes its server connection and one-off job settings from.
    /// </summary>
    public interface IConnectionSettings
    {
        string MachineKey { get; set; }
        string OrchestratorUrl { get; set; }
        string ConnectionString { get; set; }
        string OfflineProcessesFeed { get; }
        string OfflineProcessesFeedApiKey { get; }
        string OfflineActivitiesFeed { get; }
        string BaseServiceUrl { get; set; }
        string DefaultBaseServiceUrl { get; }
        
        /// <summary>
        /// Enables/disables the sign-in process on service start.
        /// In some cases, for instance, when executing process from browser,
        /// the service should not sign in when starting as the robot will be used to sign in with a different account.
        /// </summary>
        bool AutoSignIn { get; }
        bool EnforceDefaultServiceUrl { get; }
        string ClientSecret { get; set; }
        string PreIssuedMachineAccessToken { get; }
        string ApiVersionsOverride { get; }

        /// <summary>
        /// Null unless the service runs a single job, as when JOB_KEY is set in the environment.
        /// </summary>
        IOneShotSettings OneShotSettings { get; }
    }

    public interface IOneShotSettings
    {
        /// <summary>
        /// Nullable, so implementations may leave the job unspecified.
        /// </summary>
        System.Guid? JobId { get; }
        bool NoMachineSession { get; }
    }
}
