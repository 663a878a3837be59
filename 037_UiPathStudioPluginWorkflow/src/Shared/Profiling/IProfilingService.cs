namespace UiPath.Studio.Plugin.Workflow.Shared.Profiling
{
    /// <summary>
    /// The profiler of runs: its tool window, and loading a profiling session saved earlier.
    /// </summary>
    public interface IProfilingService
    {
        void OpenProfilingToolWindow();

        void ImportProfilingSession();
    }
}
