using UiPath.Studio;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    /// <summary>
    /// The performance logs that the plug-in's project loading steps time themselves in.
    /// </summary>
    internal static class PerformanceLogConstants
    {
        /// <summary>The project-open log: activity loading and registration are part of opening a project.</summary>
        public static readonly string Open = KnownPerformanceLogs.ProjectOpen;
    }
}
