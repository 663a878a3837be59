namespace UiPath.Orchestrator.Core.Scheduling
{
    /// <summary>
    /// What a start of a process asks for.
    /// </summary>
    public class StartProcessArgs
    {
    }
}
