namespace UiPath.Orchestrator.Core.Logging
{
    /// <summary>
    /// How an exception of a request that the caller aborted is logged.
    /// </summary>
    public enum RequestAbortedLogBehavior
    {
        Ignore,
        Info,
        Debug,
        Never,
    }
}
