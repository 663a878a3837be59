using System;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shared
{
    /// <summary>
    /// The settings of an open project, copied into plain data for another process.
    /// </summary>
    [Serializable]
    public sealed class ProjectWrapperData
    {
        public string Name { get; set; }
        public string ProjectDirectory { get; set; }
        public ExpressionLanguage ExpressionLanguage { get; set; }
        public TargetFramework TargetFramework { get; set; }
        public bool IsTemplate { get; set; }
        public bool Modern { get; set; }
        public string ExecutionInstallDirectory { get; set; }
        public ProjectProfile ProjectProfile { get; set; }
        public OutputType OutputType { get; set; }
        public IpcProjectDependencies Dependencies { get; set; }
    }
}
