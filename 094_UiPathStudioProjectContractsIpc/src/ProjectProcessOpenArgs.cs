/*
 * Declares two property-only argument holders: one carries a project directory, assembly paths,
 * expression language, target framework, parent process id and window handle, plus entity repair
 * parameters; the other wraps one project data value.
 */
using System;
using System.Collections.Generic;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.Entities.Services;
using UiPath.Studio.Plugin.Workflow.Shared;

namespace UiPath.Studio.Project.Contracts.Ipc
{
    public sealed class ProjectProcessOpenStageOneArgs
    {
        public string ProjectDirectory { get; set; }
        public string[] AssemblyPaths { get; set; }
        public ExpressionLanguage ExpressionLanguage { get; set; }
        public TargetFramework TargetFramework { get; set; }
        public Int32 ParentProcessId { get; set; }
        public IntPtr ParentProcessMainWindow { get; set; }
        public JsonValue<IReadOnlyCollection<IEntitiesProjectInstallParams>> EntitiesRepairArgs { get; set; }
    }

    public sealed class ProjectProcessOpenStageTwoArgs
    {
        /// <summary>
        /// Stores the given value without a null check; the public setter can still replace it
        /// later.
        /// </summary>
        public ProjectProcessOpenStageTwoArgs(ProjectWrapperData project)
        {
            ProjectData = project;
        }

        public ProjectWrapperData ProjectData { get; set; }
    }
}
