namespace UiPath.Orchestrator.Core.Enums
{
    /// <summary>
    /// What a command tells a robot to do.
    /// </summary>
    public enum CommandType
    {
        StartProcess = 0,
        StopProcess = 1,
        None = 2,
    }
}
