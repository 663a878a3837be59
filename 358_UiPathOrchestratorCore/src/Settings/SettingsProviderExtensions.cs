/*
 * Exposes typed accessors over ISettingsProvider as extension methods. Each maps a fixed
 * configuration key to a bool, int, double, string, enum, TimeSpan or byte array, with an in-code
 * default where one is passed. Most members are single reads. A few combine others: the Azure
 * SignalR check feeds the negotiation check, the edition read feeds the Community check, and the
 * buckets module, policy, provider and storage-type reads feed the script-connect source list.
 * Several accessors clamp or replace out-of-range numbers, and the TimeSpan accessors convert from
 * seconds, minutes, hours or milliseconds. No state is kept, so every call goes back to the
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Buckets;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.Settings
{
    /// <summary>
    /// Members are called on any ISettingsProvider instance, for example settings.UseRedis(). The
    /// key strings are the link to configuration, so changing one changes which setting is read.
    /// </summary>
    public static class SettingsProviderExtensions
    {
        /// <summary>
        /// Read as a boolean with false as the default argument, unlike the Monitoring and Tasks
        /// module switches below, which pass true.
        /// </summary>
        public static bool IsTestAutomationModuleEnabled(this ISettingsProvider provider) => provider.GetBool("TestAutomation.ModuleEnabled", false);

        /// <summary>
        /// No default argument is passed, so the result is whatever the provider yields for this
        /// key with no fallback supplied here.
        /// </summary>
        public static string RedisConnectionString(this ISettingsProvider provider) => provider.Get<string>("LoadBalancer.Redis.ConnectionString");

        public static bool IsSmartCardAuthEnabled(this ISettingsProvider provider) => provider.GetBool("Features.SmartCardAuthentication.Enabled", false);

        public static bool IsPreventAutoRefreshEnabled(this ISettingsProvider provider) => provider.GetBool("PreventAutoRefresh.Enabled", false);

        /// <summary>
        /// Separate key from Monitoring.FeatureEnabledByDefault below; the two are read
        /// independently and neither implies the other here.
        /// </summary>
        public static bool IsMonitoringModuleEnabled(this ISettingsProvider provider) => provider.GetBool("Monitoring.ModuleEnabled", true);

        public static bool MonitoringFeatureEnabledByDefault(this ISettingsProvider provider) => provider.GetBool("Monitoring.FeatureEnabledByDefault", true);

        /// <summary>
        /// The Insights key prefix backs the Analytics-named accessors, including
        /// AnalyticsIngestionBatchSize below.
        /// </summary>
        public static bool IsAnalyticsModuleEnabled(this ISettingsProvider provider) => provider.GetBool("Insights.ModuleEnabled", false);

        /// <summary>
        /// Both SLA defaults are true. IsQueueSlaMonitoringEnabled reads a different key,
        /// Queue.SlaMonitoringEnabled.
        /// </summary>
        public static bool QueueSlaMonitoringFeatureEnabledByDefault(this ISettingsProvider provider) => provider.GetBool("Queue.SlaMonitoringEnabledByDefault", true);
        public static bool LedgerEnabled(this ISettingsProvider provider) => provider.GetBool("Ledger.Enabled", false);

        /// <summary>
        /// Default batch of 100. No clamp is applied, so a configured zero or negative value is
        /// returned as is.
        /// </summary>
        public static int AnalyticsIngestionBatchSize(this ISettingsProvider provider) => provider.GetInt("Insights.Ingestion.BatchSize", 100);

        public static bool IsTasksModuleEnabled(this ISettingsProvider provider) => provider.GetBool("Tasks.ModuleEnabled", true);

        public static bool TasksFeatureEnabledByDefault(this ISettingsProvider provider) => provider.GetBool("Tasks.FeatureEnabledByDefault", true);

        public static bool IsDocumentValidationTasksModuleEnabled(this ISettingsProvider provider) => provider.GetBool("DocumentValidationTasks.ModuleEnabled", true);

        public static bool DocumentValidationTasksFeatureEnabledByDefault(this ISettingsProvider provider) => provider.GetBool("DocumentValidationTasks.FeatureEnabledByDefault", true);

        public static bool TestAutomationFeatureEnabledByDefault(this ISettingsProvider provider) => provider.GetBool("TestAutomation.FeatureEnabledByDefault", false);

        /// <summary>
        /// There is no boolean switch for this integration; it counts as enabled when the URI
        /// setting has any non-whitespace character, so null, empty or blank values all yield
        /// false.
        /// </summary>
        public static bool IsKibanaIntegrationEnabled(this ISettingsProvider provider) => !string.IsNullOrWhiteSpace(provider.Get<string>("Logs.Kibana.Uri"));

        /// <summary>
        /// Math.Max keeps the interval at one second or more: a configured 0 or -3 becomes 1, while
        /// the default 5 passes through.
        /// </summary>
        public static int MonitoringPollingIntervalSeconds(this ISettingsProvider provider) => Math.Max(1, provider.GetInt("Monitoring.Realtime.PollingInterval", 5));

        /// <summary>
        /// Same one-second lower bound as the realtime polling interval, with a default of 60.
        /// </summary>
        public static int MonitoringHealthStatePollingIntervalSeconds(this ISettingsProvider provider) => Math.Max(1, provider.GetInt("Monitoring.Realtime.HealthStatePollingInterval", 60));

        public static bool IsInternalSwaggerEnabled(this ISettingsProvider provider) => provider.GetBool("Features.InternalSwagger.Enabled", false);

        public static bool IsDevelopmentEnvironment(this ISettingsProvider provider) => provider.GetBool("IsDevelopmentEnvironment", false);

        /// <summary>
        /// Passes string.Empty as the default argument, unlike AcceptedRootUrls and most other
        /// string accessors, which pass none.
        /// </summary>
        public static string TenantDefaultDevNumber(this ISettingsProvider provider) => provider.Get("TenantDefaultDevNumber", string.Empty);

        public static string AcceptedRootUrls(this ISettingsProvider provider) => provider.Get<string>("AcceptedRootUrls");

        /// <summary>
        /// Builds the script connect-src host list for buckets lazily. Because this is an iterator,
        /// no setting is read until the sequence is enumerated, and the settings are read again on
        /// each enumeration.
        /// </summary>
        public static IEnumerable<string> GetBucketsScriptConnectSources(this ISettingsProvider provider)
        {
            // With the buckets module off the sequence is empty, whatever the policy or provider
            // settings hold.
            if (provider.IsBucketsModuleEnabled())
            {
                var contentSecurityPolicy = provider.BucketsContentSecurityPolicy();
                var availableProviders = provider.BucketsAvailableProviders();
                var storageType = provider.StorageType();
                // An explicit policy string fully replaces the provider-derived hosts. A null,
                // empty or whitespace-only policy falls back to deriving hosts from the provider
                // flags and the storage type.
                if (string.IsNullOrWhiteSpace(contentSecurityPolicy))
                {
                    // The Azure blob pattern is yielded when Azure is an available provider, or
                    // when the Orchestrator provider is available and the storage type equals
                    // "Azure" exactly (ordinal, case-sensitive). With the default flags from
                    // BucketsAvailableProviders, which include Azure and Amazon, both host
                    // patterns are yielded.
                    if (availableProviders.HasFlag(BucketStorageProviders.Azure) || (availableProviders.HasFlag(BucketStorageProviders.Orchestrator) && storageType == "Azure"))
                    {
                        yield return "https://*.blob.core.windows.net";
                    }

                    // Same rule for Amazon: the Orchestrator provider contributes this host only
                    // when the storage type is exactly "Amazon".
                    if (availableProviders.HasFlag(BucketStorageProviders.Amazon) || (availableProviders.HasFlag(BucketStorageProviders.Orchestrator) && storageType == "Amazon"))
                    {
                        yield return "https://*.amazonaws.com";
                    }
                }
                else
                {
                    // Entries may be separated by semicolons or commas. For "a; b,,c" the split
                    // gives "a", " b", "" and "c", and the loop yields "a", "b" and "c".
                    var urls = contentSecurityPolicy.Split(';', ',');
                    foreach (var url in urls)
                    {
                        // Skipping blank pieces drops the empty entries left by doubled or
                        // trailing separators, and trimming removes spaces after separators.
                        // Duplicate entries are not removed.
                        if (!string.IsNullOrWhiteSpace(url))
                        {
                            yield return url.Trim();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The key name differs from the method name: this reads IdentityProviderFeature.Enabled.
        /// </summary>
        public static bool IdentityProviderFeatureEnabledByDefault(this ISettingsProvider provider) => provider.GetBool("IdentityProviderFeature.Enabled", false);
        public static bool RequireSecureCookies(this ISettingsProvider provider) => provider.GetBool("Http.RequireSecureCookies", true);

        public static bool AuthRememberMeEnabled(this ISettingsProvider provider) => provider.GetBool("Auth.RememberMe.Enabled", true);

        /// <summary>
        /// No default argument is passed here, nor in the other single-argument GetBool calls such
        /// as LoadBalancerEnabled.
        /// </summary>
        public static bool UseRedis(this ISettingsProvider provider) => provider.GetBool("LoadBalancer.UseRedis");

        /// <summary>
        /// Clients skip negotiation only when Azure SignalR is not configured and sticky sessions
        /// are not required. Either condition on its own makes this return false.
        /// </summary>
        public static bool SignalRClientsShouldSkipNegotiation(this ISettingsProvider provider) => !provider.AzureSignalREnabled() && !provider.GetBool("Scalability.SignalR.RequireStickySessions");

        public static bool UseSignalRRedisScaleout(this ISettingsProvider provider) => provider.GetBool("LoadBalancer.SignalR.UseRedisScaleout", true);

        public static string SignalRRedisScaleoutConnectionString(this ISettingsProvider provider) => provider.Get<string>("LoadBalancer.SignalR.RedisScaleout.ConnectionString");

        public static string AzureSignalRConnectionString(this ISettingsProvider provider) => provider.Get<string>("Scalability.AzureSignalR.ConnectionString");

        /// <summary>
        /// Enabled is inferred from the connection string alone. Because IsNullOrEmpty is used
        /// rather than IsNullOrWhiteSpace, a whitespace-only value counts as enabled.
        /// </summary>
        public static bool AzureSignalREnabled(this ISettingsProvider provider) => !string.IsNullOrEmpty(provider.AzureSignalRConnectionString());

        public static int AzureSignalRConnectionCount(this ISettingsProvider provider) => provider.GetInt("Scalability.AzureSignalR.ConnectionCount", 5);

        public static int ExpireOnlineClientKeyDays(this ISettingsProvider provider) => provider.GetInt("LoadBalancer.Redis.ExpireOnlineClientKeyDays", 1);

        public static bool LoadBalancerEnabled(this ISettingsProvider provider) => provider.GetBool("LoadBalancer.Enabled");

        public static string LibrariesApiKey(this ISettingsProvider provider) => provider.Get<string>("NuGet.Activities.ApiKey");

        public static string InstanceKey(this ISettingsProvider provider) => provider.Get<string>("InstanceKey");

        public static bool StoreUserOrganizationUnitsInClaims(this ISettingsProvider provider) => provider.GetBool("OrganizationUnit.StoreUserOrganizationUnitsInClaims");

        public static bool PackagesViewerEnabled(this ISettingsProvider provider) => provider.GetBool("PackagesViewer.Enabled", true);

        public static bool AreHDRobotsEnabled(this ISettingsProvider provider) => provider.GetBool("Robots.HighDensity.Enabled", false);

        public static string HelpUrl(this ISettingsProvider provider) => provider.Get<string>("HelpUrl");

        public static bool IsUIPathHttpDebugTraceEnabled(this ISettingsProvider provider) => provider.GetBool("UIPath.Http.Debug.Trace");

        public static bool IsHeartbeatTraceEnabled(this ISettingsProvider provider) => provider.GetBool("Heartbeat.Cache.Trace");

        /// <summary>
        /// The setting holds seconds. The default is computed as 3600 seconds (one hour) and
        /// converted back to a TimeSpan.
        /// </summary>
        public static TimeSpan HeartbeatCacheCommandExpiration(this ISettingsProvider provider) => TimeSpan.FromSeconds(provider.GetInt("Heartbeat.Cache.Command.Expiration.Seconds", (int)TimeSpan.FromHours(1).TotalSeconds));

        public static bool HeartbeatCacheStatusUseInMemoryWhenRedisAvailable(this ISettingsProvider provider) => provider.GetBool("Heartbeat.InMemoryStatus.ReplaceRedisCache");

        public static int HeartbeatCacheStatusInMemoryMaxBufferSize(this ISettingsProvider provider) => provider.GetInt("Heartbeat.InMemoryStatus.MaxBufferSize", 1000);

        /// <summary>
        /// The flush interval (default 30 s) and the DB flush timeout below (default 25 s) are
        /// separate keys. Nothing here keeps the timeout below the interval.
        /// </summary>
        public static TimeSpan HeartbeatCacheStatusInMemoryInterval(this ISettingsProvider provider) => TimeSpan.FromSeconds(provider.GetInt("Heartbeat.InMemoryStatus.FlushInterval", 30));

        public static TimeSpan HeartbeatCacheStatusInMemoryFlushTimeout(this ISettingsProvider provider) => TimeSpan.FromSeconds(provider.GetInt("Heartbeat.InMemoryStatus.FlushDbTimeout", 25));

        /// <summary>
        /// Default is 600 seconds, ten minutes.
        /// </summary>
        public static TimeSpan HeartbeatCacheStatusExpirationRedis(this ISettingsProvider provider) => TimeSpan.FromSeconds(provider.GetInt("Heartbeat.Cache.Status.Expiration.Redis.Seconds", (int)TimeSpan.FromMinutes(10).TotalSeconds));

        /// <summary>
        /// The default scales with the machine: on 8 logical processors it is 16.
        /// Environment.ProcessorCount is read on each call.
        /// </summary>
        public static int LogsControllerSemaphoreLimit(this ISettingsProvider provider) => provider.GetInt("UiPath.Logs.Semaphore.Limit", 2 * Environment.ProcessorCount);

        public static int NotificationsDistributorReadBatchSize(this ISettingsProvider provider) => provider.GetInt("Notifications.Distributor.ReadBatchSize", 1000);

        public static int NotificationsDistributorWriteBatchSize(this ISettingsProvider provider) => provider.GetInt("Notifications.Distributor.WriteBatchSize", 10000);

        public static int NotificationsDistributorIgnoreOlderThanMinutes(this ISettingsProvider provider) => provider.GetInt("Notifications.Distributor.IgnoreOlderThanMinutes", 5);

        public static int NotificationsDistributorDeleteBatchSize(this ISettingsProvider provider) => provider.GetInt("Notifications.Distributor.DeleteBatchSize", 500);

        public static string Edition(this ISettingsProvider provider) => provider.Get<string>("Edition");

        public static bool IsFrontEndInstrumented(this ISettingsProvider provider) => provider.GetBool("FrontEnd.Instrumentation.Enabled", false);

        public static int RobotJobAssignedRetriesCount(this ISettingsProvider provider) => provider.GetInt("RobotJobAssignment.RetriesCount", 5);

        public static int SqlLockTimeoutMilliseconds(this ISettingsProvider provider) => provider.GetInt("SQL.LockTimeout.Milliseconds", 10000);

        public static int MigrationSqlLockTimeoutMinutes(this ISettingsProvider provider) => provider.GetInt("SQL.LockTimeout.Migration.Minutes", 15);

        /// <summary>
        /// The default is qualified with Logging. because, inside this class, the bare name
        /// RequestAbortedLogBehavior refers to this method, which shares the enum type's name.
        /// </summary>
        public static RequestAbortedLogBehavior RequestAbortedLogBehavior(this ISettingsProvider provider) => provider.GetEnum("Logs.RequestAbortedLogBehavior", Logging.RequestAbortedLogBehavior.Ignore);

        public static bool WebhooksEnabled(this ISettingsProvider provider) => provider.GetBool("Webhooks.Enabled", false);

        public static bool WebhookLedgerIntegrationEnabled(this ISettingsProvider provider) => provider.GetBool("Webhooks.LedgerIntegration.Enabled", false);

        public static bool ManuallyRestartJobEnabled(this ISettingsProvider provider) => provider.GetBool("ManuallyRestartJob.Enabled", true);

        /// <summary>
        /// Default int.MaxValue, so the alert count is effectively uncapped unless configured.
        /// </summary>
        public static int DetectNotRespondingRobotsMaxAlertCount(this ISettingsProvider provider) => provider.GetInt("SystemJobs.DetectNotRespondingRobots.MaxAlertCount", int.MaxValue);

        public static bool MediaRecordingEnabledByDefault(this ISettingsProvider provider) => provider.GetBool("MediaRecording.Enabled", false);

        public static bool SystemJobsUseDedicatedScheduler(this ISettingsProvider provider) => provider.GetBool("SystemJobs.UseDedicatedScheduler", true);

        public static bool ProcessesAllowUpdateWithRunningJobs(this ISettingsProvider provider) => provider.GetBool("Processes.AllowUpdateWithRunningJobs", false);

        public static bool ProcessesFilterOutDeleted(this ISettingsProvider provider) => provider.GetBool("Processes.FilterOutDeleted", false);

        public static string RequestLoggingPattern(this ISettingsProvider provider) => provider.Get<string>("Logs.RequestLogging.Pattern");

        /// <summary>
        /// The key is lower camel case, unlike most keys here. Default 24 * 60 = 1440 minutes, one
        /// day.
        /// </summary>
        public static int QueueItemInProgressMaxMinutes(this ISettingsProvider provider) => provider.GetInt("inProgressMaxNumberOfMinutes", 24 * 60);

        public static bool ODataBackwardsCompatible(this ISettingsProvider provider) => provider.GetBool("OData.BackwardsCompatible.Enabled", true);

        public static bool IsAiFabricModuleEnabled(this ISettingsProvider provider) => provider.GetBool("AiFabric.ModuleEnabled", false);

        /// <summary>
        /// Passes a fixed storage URL as the default argument.
        /// </summary>
        public static string AiFabricModelStorageUrl(this ISettingsProvider provider) => provider.Get("AiFabric.ModelStorageUrl", "https://storage.googleapis.com");

        /// <summary>
        /// Math.Min caps the configured value at 15000: 20000 becomes 15000, while 500 stays 500.
        /// No lower bound is applied.
        /// </summary>
        public static int MaxNumberOfQueueItems(this ISettingsProvider provider) => Math.Min(provider.GetInt("Upload.Queues.MaxNumberOfItems", 15000), 15000);

        /// <summary>
        /// The default of 129600 minutes is 90 days.
        /// </summary>
        public static int MaxSlaInMinutes(this ISettingsProvider provider) => provider.GetInt("Queue.MaxSlaInMinutes", 129600);

        public static bool IsQueueSlaMonitoringEnabled(this ISettingsProvider provider) => provider.GetBool("Queue.SlaMonitoringEnabled", true);

        /// <summary>
        /// Both size limits here and on the next accessor are clamped to 1 KB or more, with
        /// defaults of 256 and 1024.
        /// </summary>
        public static int MaxSchemaFileSizeInKiloBytes(this ISettingsProvider provider) => Math.Max(1, provider.GetInt("Queue.MaxSchemaFileSizeInKiloBytes", 256));

        public static int MaxQueueItemSpecificDataSizeInKiloBytes(this ISettingsProvider provider) => Math.Max(1, provider.GetInt("Queue.MaxSpecificDataSizeInKiloBytes", 1024));

        public static bool IsEncryptionKeyPerTenantEnabled(this ISettingsProvider provider) => provider.GetBool("EncryptionKeyPerTenant.Enabled", false);

        public static string EncryptionKeyPerTenantKeyProvider(this ISettingsProvider provider) => provider.Get<string>("EncryptionKeyPerTenant.KeyProvider");

        /// <summary>
        /// True only when per-tenant keys are enabled and the key provider string equals
        /// "AzureKeyVault" exactly (case-sensitive). A null provider value yields false.
        /// </summary>
        public static bool EncryptionKeyPerTenantIsAzureKeyVault(this ISettingsProvider provider) => provider.IsEncryptionKeyPerTenantEnabled() && provider.EncryptionKeyPerTenantKeyProvider() == "AzureKeyVault";

        /// <summary>
        /// The Key Vault address, thumbprint and client id, and the encryption key, are read
        /// through GetSecureAppSettingsValue instead of Get, unlike the other accessors here.
        /// </summary>
        public static string AzureKeyVaultVaultAddress(this ISettingsProvider provider) => provider.GetSecureAppSettingsValue("Azure.KeyVault.VaultAddress");

        public static string AzureKeyVaultCertificateThumbprint(this ISettingsProvider provider) => provider.GetSecureAppSettingsValue("Azure.KeyVault.CertificateThumbprint");

        public static string AzureKeyVaultClientId(this ISettingsProvider provider) => provider.GetSecureAppSettingsValue("Azure.KeyVault.ClientId");

        public static string EncryptionKey(this ISettingsProvider provider) => provider.GetSecureAppSettingsValue("EncryptionKey");
        /// <summary>
        /// Returns null when the encryption key is null or empty, and otherwise its Base64-decoded
        /// bytes. A value that is not valid Base64 makes Convert.FromBase64String throw
        /// FormatException. The key is read twice: once for the check and once for decoding.
        /// </summary>
        public static byte[] EncryptionKeyToByteArray(this ISettingsProvider provider)
        {
            if (string.IsNullOrEmpty(provider.EncryptionKey()))
            {
                return null;
            }

            return Convert.FromBase64String(provider.EncryptionKey());
        }

        /// <summary>
        /// Enum read with CurrentUser as the default.
        /// </summary>
        public static StoreLocation CertificatesStoreLocation(this ISettingsProvider provider) => provider.GetEnum("CertificatesStoreLocation", StoreLocation.CurrentUser);

        public static bool IsSqlCommandDecoratorEnabled(this ISettingsProvider provider) => provider.GetBool("Logs.SqlQuerySource.Enabled", false);

        /// <summary>
        /// GetBucketsScriptConnectSources compares this value with "Azure" and "Amazon", so its
        /// casing matters there.
        /// </summary>
        public static string StorageType(this ISettingsProvider provider) => provider.Get<string>("Storage.Type");

        public static string StorageLocation(this ISettingsProvider provider) => provider.Get<string>("Storage.Location");

        public static bool StoragePerTenant(this ISettingsProvider provider) => provider.GetBool("Storage.PerTenant");

        public static string RobotLogsReadTarget(this ISettingsProvider provider) => provider.Get<string>("Logs.RobotLogs.ReadTarget");

        /// <summary>
        /// The default schedule is passed as a cron string. A configured value is returned without
        /// validation here.
        /// </summary>
        public static string QueueActivationSchedule(this ISettingsProvider provider) => provider.Get("Queue.ProcessActivationSchedule", "0 0/30 * 1/1 * ? *");

        public static bool IsMultipleNonWorkingListsEnabled(this ISettingsProvider provider) => provider.GetBool("MultipleNonWorkingLists.Enabled", true);

        public static bool IsJobEventsModuleEnabled(this ISettingsProvider provider) => provider.GetBool("JobEvents.ModuleEnabled", true);

        public static int MissedJobTriggersBatchSize(this ISettingsProvider provider) => provider.GetInt("SystemJobs.MissedJobTriggers.BatchSize", 15);

        public static int MissedJobTriggersMaxDurationSeconds(this ISettingsProvider provider) => provider.GetInt("SystemJobs.MissedJobTriggers.MaxDurationSeconds", 30);

        /// <summary>
        /// The key sits under SystemJobs.MissedJobTriggers even though the accessor name refers to
        /// background removal. Both names are spelled as shown.
        /// </summary>
        public static int BackgroundRemovePersitenceIdBatchSize(this ISettingsProvider provider) => provider.GetInt("SystemJobs.MissedJobTriggers.BackgroundRemovePersitenceIdBatchSize", 15);

        public static bool LongRunningEnabled(this ISettingsProvider provider) => provider.GetBool("Features.LongRunning.Enabled", true);

        /// <summary>
        /// The key prefix is Feature. (singular), while LongRunningEnabled uses Features.
        /// </summary>
        public static int MaxJobTriggersPerJob(this ISettingsProvider provider) => provider.GetInt("Feature.LongRunning.MaxJobTriggersPerJob", 1000);

        /// <summary>
        /// Qualified with DataContracts. for the same reason as RequestAbortedLogBehavior: the
        /// method name matches the enum type name.
        /// </summary>
        public static TriggersJobsCountStrategy TriggersJobsCountStrategy(this ISettingsProvider provider) => provider.GetEnum("Triggers.JobsCountStrategy", DataContracts.TriggersJobsCountStrategy.NotStartedAndRunningJobs);

        public static int BackgroundTaskLockTimeoutMs(this ISettingsProvider provider) => provider.GetInt("BackgroundTaskTimeoutMs", 1000);

        public static int BackgroundTaskDeadlockPriority(this ISettingsProvider provider) => provider.GetInt("BackgroundTaskDeadlockPriority", -10);

        public static int FolderDeleteBackgroundTaskMaxRetries(this ISettingsProvider provider) => provider.GetInt("Folders.DeleteBackgroundTaskMaxRetries", 5);

        public static int CleanupBatchSize(this ISettingsProvider provider) => provider.GetInt("Folders.CleanupBatchSize", 5000);

        public static bool MaintenanceModeEnabled(this ISettingsProvider provider) => provider.GetBool("MaintenanceMode.Enabled", true);

        public static bool QueueSchemaDefinitionsEnabled(this ISettingsProvider provider) => provider.GetBool("QueueSchemaDefinitions.Enabled", true);

        public static bool RobotSettingAutoDownloadProcessEnabled(this ISettingsProvider provider) => provider.GetBool("RobotSettingAutoDownloadProcess.Enabled", true);

        public static bool ProcessSettingAutoStartEnabled(this ISettingsProvider provider) => provider.GetBool("ProcessSettingAutoStart.Enabled", true);

        public static int MaxPendingExecutionJobsThresholdForEnvironmentRobotNotification(this ISettingsProvider provider)
        {
            return provider.GetInt("Jobs.MaxPendingExecutionThresholdForEnvironmentRobotNotification", 10);
        }

        public static int EnvironmentJobsRobotNotificationFactor(this ISettingsProvider provider) => provider.GetInt("Jobs.EnvironmentRobotNotificationFactor", 2);

        public static int RedisCachingBulkRemoveKeysBatchSize(this ISettingsProvider provider) => provider.GetInt("RedisCaching.BulkRemoveKeysBatchSize", 100000);

        /// <summary>
        /// The setting is in hours, default 24, converted to a TimeSpan.
        /// </summary>
        public static TimeSpan QueuesSlaReadaheadTimeLimit(this ISettingsProvider provider) => TimeSpan.FromHours(provider.GetInt("Queue.SlaReadaheadTimeLimitHours", 24));

        public static int QueuesSlaReadaheadCountLimit(this ISettingsProvider provider) => provider.GetInt("Queue.SlaReadaheadCountLimit", 100000);

        public static int QueuesSlaAhtMinXactCount(this ISettingsProvider provider) => provider.GetInt("Queue.SlaAhtMinXactCount", 3);

        /// <summary>
        /// The only double-valued accessor here, with a default factor of 1.0.
        /// </summary>
        public static double QueuesSlaAhtFactor(this ISettingsProvider provider) => provider.GetDouble("Queue.SlaAhtFactor", 1.0d);

        public static string QueuesSlaAlertSchedule(this ISettingsProvider provider) => provider.Get("SystemJobs.QueueSlaAlerting.Cron", "0 7/30 * 1/1 * ? *");

        public static int QueuesSlaAlertJobMaxDurationSeconds(this ISettingsProvider provider) => provider.GetInt("SystemJobs.QueueSlaAlerting.TimeoutSeconds", 5 * 60);

        /// <summary>
        /// 5_000 uses a digit separator; the value is 5000.
        /// </summary>
        public static int QueuesSlaAlertQueueBatchSize(this ISettingsProvider provider) => provider.GetInt("SystemJobs.QueueSlaAlerting.QueueBatchSize", 5_000);

        public static bool EnableIncrementalQueueStats(this ISettingsProvider provider) => provider.GetBool("SystemJobs.QueueStats.Incremental", true);

        public static int SqlBackgroundCommandTimeoutSeconds(this ISettingsProvider provider) => provider.GetInt("SQL.BackgroundCommandTimeout.Seconds", 5 * 60);

        public static bool PaginationLimitsEnabled(this ISettingsProvider provider) => provider.GetBool("Pagination.Limits.Enabled", false);

        public static int PaginationMaxTop(this ISettingsProvider provider) => provider.GetInt("Pagination.MaxTop", 1000);

        public static int PaginationDefaultTop(this ISettingsProvider provider) => provider.GetInt("Pagination.DefaultTop", 1000);

        public static bool IsBucketsModuleEnabled(this ISettingsProvider provider) => provider.GetBool("Buckets.ModuleEnabled", true);

        public static bool BucketsFeatureEnabledByDefault(this ISettingsProvider provider) => provider.GetBool("Buckets.FeatureEnabledByDefault", true);

        /// <summary>
        /// The default combines all five storage provider flags with bitwise OR. The result is a
        /// flags value that GetBucketsScriptConnectSources tests with HasFlag.
        /// </summary>
        public static BucketStorageProviders BucketsAvailableProviders(this ISettingsProvider provider) => provider.GetEnum("Buckets.AvailableProviders", BucketStorageProviders.Orchestrator | BucketStorageProviders.FileSystem | BucketStorageProviders.Azure | BucketStorageProviders.Amazon | BucketStorageProviders.Minio);

        public static string BucketsContentSecurityPolicy(this ISettingsProvider provider) => provider.Get<string>("Buckets.ContentSecurityPolicy");

        public static int BucketsGarbageCollectDOP(this ISettingsProvider provider) => provider.GetInt("Buckets.BucketsGarbageCollectDOP", 10);

        public static int BucketsGarbageCollectBoundedCapacity(this ISettingsProvider provider) => provider.GetInt("Buckets.BucketsGarbageCollectBoundedCapacity", 10000);

        public static int BucketsGarbageCollectBatchSize(this ISettingsProvider provider) => provider.GetInt("Buckets.BucketsGarbageCollectBatchSize", 1000);

        /// <summary>
        /// The default of -1 is returned unchanged with no clamp. The completion-port minimum below
        /// uses the same default.
        /// </summary>
        public static int MinWorkerThreads(this ISettingsProvider provider) => provider.GetInt("ThreadPool.MinWorkerThreads", -1);

        public static string KnownProxies(this ISettingsProvider provider) => provider.Get<string>("Proxy.KnownProxies");

        public static int MinCompletionPortThreads(this ISettingsProvider provider) => provider.GetInt("ThreadPool.MinCompletionPortThreads", -1);

        /// <summary>
        /// The default of four hours is expressed as 14400 seconds.
        /// </summary>
        public static int DataRetentionPolicyMaxDurationSeconds(this ISettingsProvider provider) => provider.GetInt("SystemJobs.DataRetentionPolicies.MaxDurationSeconds", (int)TimeSpan.FromHours(4).TotalSeconds);

        public static int DataRetentionPolicyBatchSize(this ISettingsProvider provider) => provider.GetInt("SystemJobs.DataRetentionPolicies.BatchSize", 5000);

        public static bool IsQueueCleanupEnabled(this ISettingsProvider provider) => provider.GetBool("Queue.CleanupEnabled", true);

        public static int QueuesCleanupBatchSize(this ISettingsProvider provider) => provider.GetInt("QueueCleanup.BatchSize", 5000);

        /// <summary>
        /// The setting is in milliseconds, default 5000, which is five seconds.
        /// </summary>
        public static TimeSpan SendAlertMailTimeout(this ISettingsProvider provider) => TimeSpan.FromMilliseconds(provider.GetInt("Alerts.Email.SendTimeoutMs", 5000));

        /// <summary>
        /// No default argument is passed, and the same holds for the failing-since-days threshold
        /// below.
        /// </summary>
        public static int TriggerDisableWhenFailedCount(this ISettingsProvider provider) => provider.GetInt("Triggers.DisableWhenFailedCount");

        public static int TriggerDisableWhenFailingSinceDays(this ISettingsProvider provider) => provider.GetInt("Triggers.DisableWhenFailingSinceDays");

        /// <summary>
        /// True when either Windows auth or directory integration is enabled.
        /// </summary>
        public static bool DirectoryIntegrationEnabled(this ISettingsProvider provider) => provider.WindowsAuthSettingsEnabled() || provider.AdIntegrationEnabled();

        public static int RobotSettingsSyncCacheExpirationMinutes(this ISettingsProvider provider) => provider.GetInt("RobotSettingsSync.Cache.Expiration.Minutes", 60);

        public static int BackgroundTasksStopProcessJobsMaxRetries(this ISettingsProvider provider) => provider.GetInt("BackgroundTasks.RobotJobs.StopProcessJobs.MaxRetries", 1);

        public static bool AdIntegrationEnabled(this ISettingsProvider provider) => provider.GetBool("Directory.IntegrationEnabled", false);

        public static bool WindowsAuthSettingsEnabled(this ISettingsProvider provider) => provider.GetBool("WindowsAuth.Enabled", false);

        /// <summary>
        /// Exact, case-sensitive comparison with "Community"; a null or differently cased edition
        /// yields false.
        /// </summary>
        public static bool IsCommunityEdition(this ISettingsProvider provider) => provider.Edition() == "Community";

        public static int NotRespondingTimeoutMinutes(this ISettingsProvider provider)
        {
            // Timeout is the heartbeat period times the failure threshold, in seconds, converted
            // to whole minutes by truncation. With the defaults, 30 × 4 = 120 s gives 2 minutes;
            // 45 × 3 = 135 s gives 2.25, truncated to 2.
            int timeout = (int)System.TimeSpan.FromSeconds(provider.GetInt("Scalability.Heartbeat.PeriodSeconds", 30) * provider.GetInt("Scalability.Heartbeat.FailureThreshold", 4)).TotalMinutes;
            // A result of zero or below becomes 1. For example, 20 × 2 = 40 s is 0.67 minutes,
            // which truncates to 0 and is returned as 1.
            return timeout > 0 ? timeout : 1;
        }

        public static int TerminatingJobsTimeoutMinutes(this ISettingsProvider provider)
        {
            // Default of 1440 minutes, one day.
            int timeout = provider.GetInt("Jobs.TerminatingJobsTimeout", 1440);
            // Zero or negative values fall back to 1440, not to a minimum of 1 as in
            // NotRespondingTimeoutMinutes: -5 gives 1440, while 30 stays 30.
            return timeout > 0 ? timeout : 1440;
        }

        public static bool EnableAutomaticMigrations(this ISettingsProvider provider) => provider.GetBool("Database.EnableAutomaticMigrations");

        public static bool ShouldChangePasswordAfterFirstLogin(this ISettingsProvider provider) => provider.GetBool("Auth.Password.ShouldChangePasswordAfterFirstLogin", true);

        public static bool ShowPII(this ISettingsProvider provider) => provider.GetBool("ExternalAuth.ShowPII");

        public static bool AuthCookieUsePathBase(this ISettingsProvider provider) => provider.GetBool("Auth.Cookie.UsePathBase", true);

        public static int CookieValidateInterval(this ISettingsProvider provider) => provider.GetInt("Auth.Cookie.ValidateInterval", 60);

        public static int CookieExpireMinutes(this ISettingsProvider provider) => provider.GetInt("Auth.Cookie.Expire", 60);

        public static bool HttpGlobalIdHeaderEnabled(this ISettingsProvider provider) => provider.GetBool("MultiTenancy.TenantResolvers.HttpGlobalIdHeaderEnabled", false);

        public static bool AllowHostToAccessTenantApi(this ISettingsProvider provider) => provider.GetBool("MultiTenancy.AllowHostToAccessTenantApi");

        /// <summary>
        /// The key comes from CommonSettingsConstants instead of a literal; the default is 7 days.
        /// </summary>
        public static int TenantCleanupGracePeriodInDays(this ISettingsProvider provider) => provider.GetInt(CommonSettingsConstants.MultiTenancy.CleanupGracePeriodInDays, 7);

        public static bool TenantCleanupEnabled(this ISettingsProvider provider) => provider.GetBool("TenantCleanup.Enabled");

        public static int QueueActivationTriggerCacheExpirationMinutes(this ISettingsProvider provider) => provider.GetInt("QueueActivation.TriggerCache.Expiration.Minutes", 5);

        public static bool ClassicEnabled(this ISettingsProvider provider) => provider.GetBool("Classic.Enabled", false);

    }
}
