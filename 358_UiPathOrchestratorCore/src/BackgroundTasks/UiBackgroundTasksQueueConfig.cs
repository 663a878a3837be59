/*
 * Builds a background task queue configuration from key-value settings. FromConfig starts from the
 * base-class defaults for a named queue. It overrides each tunable for which a setting named
 * BackgroundTasks.<queue>.<property> exists and converts. Integer settings either set counts
 * directly or become TimeSpans: milliseconds for MinExpectedTaskDuration and seconds for the other
 * durations. One boolean setting is read the same way.
 */
using System; 
using System.Globalization; 
using System.Reflection; 
using UiPath.Orchestrator.Configuration; 
using UiPath.Orchestrator.Core.BackgroundJobs; 
using Microsoft.Extensions.Options; 
using UiPath.Scheduler.Core.BackgroundTasks; 

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    /// <summary>
    /// Background task queue configuration inside Orchestrator
    /// </summary>
    public class UiBackgroundTasksQueueConfig : BackgroundTasksQueueConfig, IOptions<UiBackgroundTasksQueueConfig>
    {

        /// <summary>
        /// Uses two separate GUIDs, one as the queue id and one inside the generated name, so
        /// default instances get distinct names.
        /// </summary>
        public UiBackgroundTasksQueueConfig()
            : base(Guid.NewGuid(), $"BackgroundTasksQueue_{Guid.NewGuid()}")
        { }

        /// <summary>
        /// Each instance gets a fresh id even when the same queue name is reused.
        /// </summary>
        public UiBackgroundTasksQueueConfig(string queueName)
            : base(Guid.NewGuid(), queueName)
        { }

        // Implementing IOptions demands to be able to return its own instance as a Value
        public UiBackgroundTasksQueueConfig Value => this;

        /// <summary>
        /// Initializes a BackgroundTasksQueueConfig instance from an ISettingsProvider object
        /// Missing settings will be initialized with default values defined in the base class BackgroundTasksQueueConfig
        /// </summary>
        /// <param name="settingsProvider">The ISettingsProvider used as source of settings</param>
        /// <param name="queueName">The background queue identifier for which the settings are searched</param>
        /// <returns>The initialized object</returns>
        public static UiBackgroundTasksQueueConfig FromConfig(ISettingsProvider settingsProvider, string queueName)
        {
            var queueConfig = new UiBackgroundTasksQueueConfig(queueName);

            // One nullable buffer serves every int setting. Each TryGetConfigValue call resets it
            // to null, and Value is read only after the call returned true.
            int? intValue;
            if (TryGetConfigValue(settingsProvider, queueName, nameof(MaxDOP), out intValue))
            {
                queueConfig.MaxDOP = intValue.Value;
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(WorkingQueueSizeFactor), out intValue))
            {
                queueConfig.WorkingQueueSizeFactor = intValue.Value;
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(WorkingQueueSize), out intValue))
            {
                queueConfig.WorkingQueueSize = intValue.Value;
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(MinExpectedTaskDuration), out intValue))
            {
                // Milliseconds here, unlike the other durations: a setting of 250 gives a quarter
                // of a second.
                queueConfig.MinExpectedTaskDuration = TimeSpan.FromMilliseconds(intValue.Value);
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(AcquireForExecutionInterval), out intValue))
            {
                // Seconds: a setting of 30 gives a 30-second interval. The same unit applies to
                // every other TimeSpan below.
                queueConfig.AcquireForExecutionInterval = TimeSpan.FromSeconds(intValue.Value);
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(AcquireBatchSize), out intValue))
            {
                queueConfig.AcquireBatchSize = intValue.Value;
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(AcquireLookAheadPeriod), out intValue))
            {
                queueConfig.AcquireLookAheadPeriod = TimeSpan.FromSeconds(intValue.Value);
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(AcquiredTimeout), out intValue))
            {
                queueConfig.AcquiredTimeout = TimeSpan.FromSeconds(intValue.Value);
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(RunningTimeout), out intValue))
            {
                queueConfig.RunningTimeout = TimeSpan.FromSeconds(intValue.Value);
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(RunningReleaseLeaseTimeout), out intValue))
            {
                queueConfig.RunningReleaseLeaseTimeout = TimeSpan.FromSeconds(intValue.Value);
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(RecoveryInterval), out intValue))
            {
                queueConfig.RecoveryInterval = TimeSpan.FromSeconds(intValue.Value);
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(RecoveryBatchSize), out intValue))
            {
                queueConfig.RecoveryBatchSize = intValue.Value;
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(RecoveryIntervalOffset), out intValue))
            {
                queueConfig.RecoveryIntervalOffset = TimeSpan.FromSeconds(intValue.Value);
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(RetryOffset), out intValue))
            {
                queueConfig.RetryOffset = TimeSpan.FromSeconds(intValue.Value);
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(RetryBase), out intValue))
            {
                queueConfig.RetryBase = intValue.Value;
            }
            if (TryGetConfigValue(settingsProvider, queueName, nameof(MaxRetries), out intValue))
            {
                queueConfig.MaxRetries = intValue.Value;
            }
            // Uses the bool form, so the setting text must be something Convert.ChangeType accepts
            // for bool, such as True or false.
            if (TryGetConfigValue<bool>(settingsProvider, queueName, nameof(MaintenanceModeServiceShouldManageQueueService), out var boolValue))
            {
                queueConfig.MaintenanceModeServiceShouldManageQueueService = boolValue.Value;
            }

            return queueConfig;
        }

        private static bool TryGetConfigValue<T>(ISettingsProvider settingsProvider, string queueName, string propertyName, out T? value) where T : struct
        {
            // For a queue named Main and the property MaxDOP, the key is
            // BackgroundTasks.Main.MaxDOP.
            var key = $"BackgroundTasks.{queueName}.{propertyName}";
            value = null;

            var settingValue = settingsProvider.Get(key);
            // Null, empty or blank settings count as absent, so the base default stays.
            if (string.IsNullOrWhiteSpace(settingValue))
            {
                return false;
            }
            try
            {
                // Invariant culture makes parsing independent of the server locale. Text that does
                // not fit T, such as 1.5 or an out-of-range number for int, throws here.
                var t = (T)Convert.ChangeType(settingValue, typeof(T), CultureInfo.InvariantCulture);
                value = t;
                return true;
            }
            catch
            {
            }
            // Any conversion failure is treated like a missing setting: the default is kept and
            // nothing is logged.
            return false;
        }
    }
}
