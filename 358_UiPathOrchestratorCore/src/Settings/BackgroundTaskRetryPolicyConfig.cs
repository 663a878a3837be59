using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Core.Settings
{
    /// <summary>
    /// How often a failed background task of a module is retried.
    /// </summary>
    public class BackgroundTaskRetryPolicyConfig
    {
        public int MaxRetries { get; set; } = 3;

        public static BackgroundTaskRetryPolicyConfig FromConfig(ISettingsProvider settingsProvider) => new BackgroundTaskRetryPolicyConfig
        {
            MaxRetries = settingsProvider.GetInt("BackgroundTasks.RetryPolicy.MaxRetries", 3),
        };
    }
}
