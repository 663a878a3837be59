/*
 * Holds the test automation module settings with built-in defaults, and builds them from the
 * settings provider, where most keys fall back to the same default the property declares.
 * FromDebugValues starts from that configured instance and then lets debug trace values replace
 * three timing and batch values. Value returns the instance itself, so a built config can be
 * passed wherever IOptions<TestAutomationConfig> is expected.
 */
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Core.TestSupport;

namespace UiPath.Orchestrator.TestAutomation.DataAccess
{
    public sealed class TestAutomationConfig : IOptions<TestAutomationConfig>
    {
        /// <summary>
        /// Defaults to false when the class is constructed directly; FromConfig reads it from the
        /// provider.
        /// </summary>
        public bool ModuleEnabled { get; set; }

        public int BackgroundTasksLockTimeoutMinutes { get; set; } = 10;

        public int TestSetExecutionSyncIntervalMinutes { get; set; } = 15;

        /// <summary>
        /// 720 minutes is the same 12 * 60 that FromConfig uses as its fallback.
        /// </summary>
        public int TestSetExecutionTimeoutMinutes { get; set; } = 720;

        public int TestSetExecutionSyncFinalAttemptMinutes { get; set; } = 1;

        public BackgroundTaskRetryPolicyConfig BackgroundTaskRetryPolicy { get; set; } = new BackgroundTaskRetryPolicyConfig();

        public int ProcessAllTestDataQueueItemsBatchSize { get; set; } = 5000;

        public int ProcessAllTestDataQueueItemsTimeoutSeconds { get; set; } = 300;

        public int DataRetentionExecutionsBatchSize { get; set; } = 100;

        /// <summary>
        /// FromConfig takes this from the data retention policy batch size setting, not from a test
        /// automation key, so this 5000 only applies to directly constructed instances.
        /// </summary>
        public int DataRetentionDeleteBatchSize { get; set; } = 5000;

        public int DataRetentionDeleteRetryCount { get; set; } = 1;

        public int TestDataQueuesMaxJsonSchemaSizeInKB { get; set; } = 256;

        public TestAutomationConfig Value => this;

        /// <summary>
        /// Except for the module flag, the retry policy and the delete batch size, each fallback
        /// equals its property default, so a missing setting yields the same value as new
        /// TestAutomationConfig().
        /// </summary>
        public static TestAutomationConfig FromConfig(ISettingsProvider settingsProvider) => new TestAutomationConfig
        {
            ModuleEnabled = settingsProvider.IsTestAutomationModuleEnabled(),
            BackgroundTasksLockTimeoutMinutes = settingsProvider.GetInt("TestAutomation.BackgroundTasks.LockTimeoutMinutes", 10),
            TestSetExecutionSyncIntervalMinutes = settingsProvider.GetInt("TestAutomation.TestSetExecutionSyncIntervalMinutes", 15),
            TestSetExecutionTimeoutMinutes = settingsProvider.GetInt("TestAutomation.TestSetExecutionTimeoutMinutes", 12 * 60),
            TestSetExecutionSyncFinalAttemptMinutes = settingsProvider.GetInt("TestAutomation.TestSetExecutionSyncFinalAttemptMinutes", 1),
            BackgroundTaskRetryPolicy = BackgroundTaskRetryPolicyConfig.FromConfig(settingsProvider),
            ProcessAllTestDataQueueItemsBatchSize = settingsProvider.GetInt("TestAutomation.BackgroundTasks.ProcessAllTestDataQueueItemsBatchSize", 5000),
            ProcessAllTestDataQueueItemsTimeoutSeconds = settingsProvider.GetInt("TestAutomation.BackgroundTasks.ProcessAllTestDataQueueItemsTimeoutSeconds", 300),
            DataRetentionExecutionsBatchSize = settingsProvider.GetInt("TestAutomation.DataRetention.ExecutionsBatchSize", 100),
            DataRetentionDeleteBatchSize = settingsProvider.DataRetentionPolicyBatchSize(),
            DataRetentionDeleteRetryCount = settingsProvider.GetInt("TestAutomation.DataRetention.DeleteRetryCount", 1),
            TestDataQueuesMaxJsonSchemaSizeInKB = settingsProvider.GetInt("TestAutomation.TestDataQueues.MaxJsonSchemaSizeInKB", 256)
        };

        public static TestAutomationConfig FromDebugValues(ISettingsProvider settingsProvider, IDebugTraceValues debugTraceValues)
        {
            TestAutomationConfig testAutomationConfig = FromConfig(settingsProvider);

            // An override applies only when the key exists and its text parses as an int. For
            // example, "30" sets the timeout to 30, while "abc" leaves the provider's value. No
            // range check follows, so "0" or a negative number is taken as is.
            if (debugTraceValues.TryGetValue("TestAutomation.TestSetExecutionTimeoutMinutes", out string executionTimeoutMinutes) && int.TryParse(executionTimeoutMinutes, out int executionTimeoutInMinutes))
            {
                testAutomationConfig.TestSetExecutionTimeoutMinutes = executionTimeoutInMinutes;
            }

            if (debugTraceValues.TryGetValue("TestAutomation.TestSetExecutionSyncFinalAttemptMinutes", out string finalAttemptMinutes) && int.TryParse(finalAttemptMinutes, out int finalAttemptInMinutes))
            {
                testAutomationConfig.TestSetExecutionSyncFinalAttemptMinutes = finalAttemptInMinutes;
            }

            // These three are the only values that can be overridden this way; every other value
            // keeps what the provider supplied.
            if (debugTraceValues.TryGetValue("TestAutomation.BackgroundTasks.ProcessAllTestDataQueueItemsBatchSize", out string processAllTestDataQueueItemsBatchSize) && int.TryParse(processAllTestDataQueueItemsBatchSize, out int processAllTestDataQueueItemsBatch))
            {
                testAutomationConfig.ProcessAllTestDataQueueItemsBatchSize = processAllTestDataQueueItemsBatch;
            }

            return testAutomationConfig;
        }
    }
}
