using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.NewItemWizard.TemplateProject
{
    internal static class ProjectTemplateConversion
    {
        /// <summary>
        /// The template a project is exported as: a user-defined template named and described as the
        /// project is, of its kind (output type, profile, language, framework); null for a
        /// project that is not a workflow project.
        /// </summary>
        public static ProjectTemplate ConvertToTemplate(this IProject project)
        {
            if (project is not IWorkflowProjectModel workflowProject)
            {
                return null;
            }

            return new ProjectTemplate
            {
                DefaultName = workflowProject.DisplayName,
                ProjectDescription = workflowProject.Description,
                OutputType = workflowProject.OutputType,
                ProjectProfile = workflowProject.ProjectProfile,
                ExpressionLanguage = workflowProject.ExpressionLanguage,
                TargetFramework = workflowProject.TargetFramework,
                IsUserDefined = true,
            };
        }
    }
}
