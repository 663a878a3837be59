namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    /// <summary>
    /// The debug options that the Debug ribbon toggles: slow step speed (0 is off, up to 4), the
    /// execution trail, highlighting and logging of activities, continuing on exceptions, running
    /// in a child session, profiling, and which activities the coverage view shows.
    /// </summary>
    public class DebugSettings
    {
        public int SlowStepSpeed { get; set; }

        public bool ExecutionTrail { get; set; }

        public bool HighlightElements { get; set; }

        public bool LogActivities { get; set; }

        public bool ContinueOnException { get; set; }

        public bool RunInChildSession { get; set; }

        public bool ProfileExecution { get; set; }

        public bool ShowCoveredActivities { get; set; }

        public bool ShowUncoveredActivities { get; set; }
    }

    /// <summary>
    /// The current debug settings, saved after each change; while read-only (a run is going on)
    /// they can't be changed.
    /// </summary>
    public interface IDebugSettingsService
    {
        DebugSettings Settings { get; }

        bool IsReadOnly { get; }

        event EventHandler ReadOnlyChanged;

        bool IsSlowStepping { get; set; }

        void Save();
    }
}
