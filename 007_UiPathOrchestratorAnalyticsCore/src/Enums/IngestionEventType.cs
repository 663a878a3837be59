namespace UiPath.Orchestrator.Analytics.Core.Enums
{
    /// <summary>
    /// The kinds of event rows whose ingestion is tracked by a marker.
    /// </summary>
    public enum IngestionEventType
    {
        JobEvent,
        QueueItemEvent,
        LicenseLogs,
        RobotLicenseLogs,
    }
}
