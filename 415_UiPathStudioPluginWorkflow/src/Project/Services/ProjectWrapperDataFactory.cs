/*
 * Packs a workflow project's settings into a ProjectWrapperData object. Each call also builds a
 * fresh dependency graph through PackageDependencyIpcUtils, so the result reflects the project's
 * package state at that moment.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Shared;
using System.IO;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    public static class ProjectWrapperDataFactory
    {
        public static ProjectWrapperData Wrap(IWorkflowProjectModel project)
        {
            return new ProjectWrapperData
            {
                ExpressionLanguage = project.ExpressionLanguage,
                ProjectProfile = project.ProjectProfile,
                OutputType = project.OutputType,
                ProjectDirectory = project.Directory,
                Modern = project.DesignOptions.ModernBehavior,
                Name = project.DisplayName,
                TargetFramework = project.TargetFramework,
                IsTemplate = project.IsTemplate,
                Dependencies = new PackageDependencyIpcUtils(project).WrapDependenciesForIpc(),
                ExecutionInstallDirectory = project.InternalProject.ExecutionInstallDirectory
            };
        }
    }
}
