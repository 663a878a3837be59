/*
 * Holds the string keys used to look up shared settings, such as service URLs, API keys, the
 * logging and archive indexes, and the alert, timezone and Windows authentication flags. It also
 * holds one integer constant, NotRespondingTimeout.
 */
namespace UiPath.Core.Enums
{
    public class CommonSettingsConstants
    {
        public const string ConfigurationDBConnectionKey = "ConfigurationDBConnectinon";
        public const string ConfigurationUrlKey = "ConfigurationUrl";
        public const string DeploymentUrlKey = "DeploymentUrl";
        public const string MonitoringUrlKey = "MonitoringUrl";
        public const string NotificationHubUrlKey = "NotificationHubUrl";
        public const string QueuesSvcUrl = "QueuesSvcUrl";
        public const string LoggingUrlKey = "LoggingUrl";
        public const string ApiKey = "apiKey";
        /// <summary>
        /// The Obsolete attribute makes the compiler warn at each use. Its key text differs from
        /// ApiKey's, so the two constants name different settings.
        /// </summary>
        [System.Obsolete("This member is obsolete. Use ApiKey instead.")]
        public const string NuGetServiceApiKey = "NuGetServiceApiKey";
        public const string NotificationHubNameKey = "SignalREventHub";
        public const string LoggingIndex = "LoggingIndex";   
        public const string ItemsAgeLimitInDaysKey = "ItemsAgeLimitInDays";
        public const string ArchiveItemsIndex = "ArchiveItemsIndex";
        public const string AlertEmailEnabled = "Alert.Email.Enabled";
        public const string TimezoneIana = "Timezone.Iana";
        public const string WindowsAuthenticationEnabled = "WindowsAuth.Enabled";
        public const int NotRespondingTimeout = 2;
    }
}
