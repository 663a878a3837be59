namespace UiPath.Orchestrator.Core.Model.Queues
{
    /// <summary>
    /// The time bucket of a queue processing record (its ReportType column).
    /// </summary>
    public enum UnitType
    {
        AllTime = -1,
        Minute = 0,
        Hour = 1,
        Day = 2,
    }
}
