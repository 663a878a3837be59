namespace UiPath.Orchestrator.Core.Scheduling
{
    /// <summary>
    /// When a recurring job fires.
    /// </summary>
    public class TriggerArgs
    {
    }
}
