/*
 * Builds connection settings purely from process environment variables, with TryCreate as the gate
 * that checks the minimum set is present before the constructor reads them all. Client-credential
 * mode, signalled by CLIENT_SECRET, replaces the machine key with CLIENT_ID. A JOB_KEY variable
 * switches on one-shot mode through OneShotConnectionSettings, which reads its own variables.
 * Properties with no environment source return null or false, and the offline-feed and
 * connection-string properties reject writes.
 */
using System;
using System.Diagnostics;

namespace UiPath.Service.Settings
{
    /// <summary>
    /// This class is used as single source for machine-key and orchestratorUrl
    /// These can be configured through environment variables and used everywhere
    /// where they are needed without setting robot's tenant configuration non-transient values
    /// </summary>
    public sealed class EnvironmentProvidedConnectionSettings : IConnectionSettings
    {
        public EnvironmentProvidedConnectionSettings()
        {
            MachineKey = Environment.GetEnvironmentVariable("MACHINE_KEY");
            OrchestratorUrl = Environment.GetEnvironmentVariable("ORCHESTRATOR_URL");
            BaseServiceUrl = Environment.GetEnvironmentVariable("BASE_SERVICE_URL");

            ClientSecret = Environment.GetEnvironmentVariable("CLIENT_SECRET");
            PreIssuedMachineAccessToken = Environment.GetEnvironmentVariable("MACHINE_ACCESS_TOKEN");

            ApiVersionsOverride = Environment.GetEnvironmentVariable("API_VERSIONS_OVERRIDE");

            // When a secret is present, CLIENT_ID overwrites MACHINE_KEY even if CLIENT_ID is
            // unset, which leaves MachineKey null.
            if (ClientSecret != null)
            {
                MachineKey = Environment.GetEnvironmentVariable("CLIENT_ID");
            }
            
            if (Environment.GetEnvironmentVariable("JOB_KEY") != null)
            {
                // The Guid constructor in OneShotConnectionSettings throws FormatException if
                // JOB_KEY is not a GUID, so a malformed value aborts this constructor.
                OneShotSettings = new OneShotConnectionSettings();
                Trace.TraceInformation($"Starting OneShot mode for {OneShotSettings.JobId}");
            }
        }

        public static bool TryCreate(out EnvironmentProvidedConnectionSettings connectionSettings)
        {
            connectionSettings = null;

            bool hasUrl     = Environment.GetEnvironmentVariable("ORCHESTRATOR_URL") != null;
            bool hasMachine = Environment.GetEnvironmentVariable("MACHINE_KEY") != null;
            // Client credentials count only as a pair: for example, ORCHESTRATOR_URL, CLIENT_ID
            // and CLIENT_SECRET with no MACHINE_KEY returns true, while CLIENT_SECRET alone does
            // not.
            bool hasSecret  = Environment.GetEnvironmentVariable("CLIENT_SECRET") != null && Environment.GetEnvironmentVariable("CLIENT_ID") != null;
            bool hasIdentity = hasMachine || hasSecret;

            if (hasUrl && hasIdentity)
            {
                connectionSettings = new EnvironmentProvidedConnectionSettings();
                return true;
            }

            return false;
        }

        public string MachineKey { get; set; }
        public string OrchestratorUrl { get; set; }
        public string ClientSecret { get; set; }

        public string PreIssuedMachineAccessToken { get; }

        public string ApiVersionsOverride { get; }

        public string BaseServiceUrl { get; set; }
        /// <summary>
        /// These four have no environment source: reads give null and any write throws
        /// NotSupportedException.
        /// </summary>
        public string ConnectionString { get => null; set => throw new NotSupportedException(); }
        public string OfflineProcessesFeed { get => null; set => throw new NotSupportedException(); }
        public string OfflineProcessesFeedApiKey { get => null; set => throw new NotSupportedException(); }
        public string OfflineActivitiesFeed { get => null; set => throw new NotSupportedException(); }
        public string DefaultBaseServiceUrl { get; }
        public bool AutoSignIn { get; }
        public bool EnforceDefaultServiceUrl { get; }
        
        public IOneShotSettings OneShotSettings { get; }
    }
    
    public sealed class OneShotConnectionSettings : IOneShotSettings
    {
        public OneShotConnectionSettings()
        {
            JobId = new Guid(Environment.GetEnvironmentVariable("JOB_KEY"));
            // True only when NO_MACHINE_SESSION parses as a boolean true, such as "True"; a
            // missing or unparsable value gives false.
            NoMachineSession = bool.TryParse(Environment.GetEnvironmentVariable("NO_MACHINE_SESSION"), out bool noMachineSession) && noMachineSession;
        }

        public Guid? JobId { get; }
        public bool NoMachineSession { get; }
    }
}
