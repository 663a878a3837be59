using System.Linq;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Factory;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project
{
    /// <summary>
    /// Builds a development project template from template data: every setting of the data is
    /// taken over, and its dependencies replace the standard ones when it names any.
    /// </summary>
    public class DevelopmentProjectTemplateBuilder : IProjectTemplateBuilder
    {
        public virtual ProjectTemplate BuildFromTemplateData(TemplateData templateData)
        {
            var template = new ProjectTemplate
            {
                TemplateName = templateData.Name,
                TemplateDescription = templateData.Description,
                TemplateLabel = templateData.Label,
                NewTemplateTitle = templateData.NewTemplateTitle,
                DefaultName = templateData.DefaultProjectName,
                ProjectDescription = templateData.DefaultProjectDescription,
                DisplayPriority = templateData.DisplayPriority,
                IsBlank = templateData.IsBlank,
                MainFile = templateData.MainFile,
                EntryPoints = templateData.EntryPoints?.ToList(),
                EntitiesStores = templateData.EntitiesStores?.ToList(),
                PrivateFiles = templateData.PrivateFiles?.ToList(),
                ExceptionHandlerWorkflow = templateData.ExceptionHandlerWorkflow,
                OutputType = templateData.OutputType,
                ProjectProfile = templateData.ProjectProfile,
                ExpressionLanguage = templateData.ExpressionLanguage,
                SupportsPersistence = templateData.SupportsPersistence,
                RequiresUserInteraction = templateData.RequiresUserInteraction,
                AutoDispose = templateData.AutoDispose,
            };

            if (!string.IsNullOrEmpty(templateData.IconUri))
            {
                template.IconKey = templateData.IconUri;
            }

            if (templateData.FileInfoCollection != null)
            {
                template.FileInfoCollection = templateData.FileInfoCollection.ToList();
            }

            if (templateData.Dependencies?.Count > 0)
            {
                template.PredefinedDependencies = templateData.Dependencies.Select(d => new ProjectPackage(d.Key, d.Value)).ToList();
            }

            return template;
        }
    }
}
