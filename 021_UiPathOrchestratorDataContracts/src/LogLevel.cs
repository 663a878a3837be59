namespace UiPath.Orchestrator.DataContracts
{
    /// <summary>
    /// Severity of a robot log, least severe first; the numbers are the logging library's level
    /// ordinals, which log stores keep beside the name to filter and sort by severity.
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
