namespace UiPath.Orchestrator.Core.Alerts
{
    /// <summary>
    /// The names the alerts are published under (an alert's title): all of them, and those users
    /// are subscribed to.
    /// </summary>
    public static class NotificationNames
    {
        public const string InsightsSisenseCustomTableCountOverThreshold = "Insights.SisenseCustomTableCountOverThreshold";

        public const string QueueRetentionFailed = "Queues.RetentionFailed";

        public const string ReleaseRetentionFailed = "Processes.RetentionFailed";

        public const string RobotNotResponding = "Robot.StatusChanged.NotResponding";

        public static readonly string[] All = { InsightsSisenseCustomTableCountOverThreshold, QueueRetentionFailed, ReleaseRetentionFailed, RobotNotResponding };

        public static readonly string[] AllSubscribable = { InsightsSisenseCustomTableCountOverThreshold, RobotNotResponding };
    }
}
