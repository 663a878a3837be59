using System;
using System.Reflection;

namespace UiPath.Project.ProjectData
{
    /// <summary>
    /// Defaults that workflow projects take from the running studio.
    /// </summary>
    public static class WorkflowProjectDefaults
    {
        /// <summary>The version of the running studio (its program's assembly).</summary>
        public static Version GetStudioVersion()
            => (Assembly.GetEntryAssembly() ?? typeof(WorkflowProjectDefaults).Assembly).GetName().Version;
    }
}
