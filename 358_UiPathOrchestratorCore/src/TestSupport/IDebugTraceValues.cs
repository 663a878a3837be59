namespace UiPath.Orchestrator.Core.TestSupport
{
    /// <summary>
    /// Values that a test or debugging run sets to override settings by name; the host hands them
    /// in.
    /// </summary>
    public interface IDebugTraceValues
    {
        bool TryGetValue(string name, out string value);
    }
}
