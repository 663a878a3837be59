/*
 * Decides whether a project can be used as a web project. Validate returns a localized reason, or
 * null when the project is compatible, while the two Has methods return booleans. All three accept
 * only workflow projects whose output type is Process, and they reject the legacy target
 * framework.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Shell.LocalizationResources;

using UiPath.Project;
using UiPath.Project.ProjectData;

using UiPath.Shared;

namespace UiPath.Studio.Shell.WebProjects.Services
{
    internal sealed class ProjectWebCompatibilityValidator : IProjectWebCompatibilityValidator
    {
        /// <summary>
        /// The checks run in order, so the first failing rule picks the message. Unlike
        /// HasCoreCompatibility, this method does not reject templates.
        /// </summary>
        public string Validate(IProject project)
        {
            if (project is not IWorkflowProjectModel workflowProject)
            {
                return strings.WebProject_IncompatibleProject;
            }

            if (workflowProject.OutputType != OutputType.Process)
            {
                return strings.WebProject_IncompatibleOutputType;
            }

            if (workflowProject.TargetFramework != TargetFramework.Legacy)
            {
                return null;
            }

            return strings.WebProject_IncompatibleTargetFramework;
        }

        public bool HasCoreCompatibility(IProject project)
        {

            if (project is not IWorkflowProjectModel workflowProject)
            {
                return false;
            }

            if (workflowProject.OutputType != OutputType.Process)
            {
                return false;
            }

            if (workflowProject.IsTemplate)
            {
                return false;
            }

            return workflowProject.TargetFramework != TargetFramework.Legacy;
        }

        public bool HasOpenCompatibility(IProject project)
        {
            // The as-cast can yield null, but HasCoreCompatibility returns false for non-workflow
            // projects first, so the && chain never reaches a null dereference.
            var workflowProject = project as IWorkflowProjectModel;
            return HasCoreCompatibility(project)
                && workflowProject.ExpressionLanguage == ExpressionLanguage.VisualBasic
                && workflowProject.TargetFramework == TargetFramework.Portable;
        }
    }
}
