/*
 * Builds a business project template by letting the development builder produce its template from
 * the data, then copying that result into a new BusinessProjectTemplate.
 */
using UiPath.Studio.Plugin.Workflow.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

namespace UiPath.Studio.Plugin.Workflow.Project.Factory
{
    public class BusinessProjectTemplateBuilder : DevelopmentProjectTemplateBuilder
    {
        public override ProjectTemplate BuildFromTemplateData(TemplateData templateData)
        {
            var baseProject = base.BuildFromTemplateData(templateData);
            var businessProject = new BusinessProjectTemplate();
            // The base template is only a source for CopyFrom, and the returned object is always
            // the new BusinessProjectTemplate.
            businessProject.CopyFrom(baseProject);
            return businessProject;
        }
    }
}
