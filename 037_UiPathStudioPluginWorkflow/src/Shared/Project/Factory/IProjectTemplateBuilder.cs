using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Factory
{
    /// <summary>
    /// Turns the data of a template.json into the project template that the new project wizard shows.
    /// </summary>
    public interface IProjectTemplateBuilder
    {
        ProjectTemplate BuildFromTemplateData(TemplateData templateData);
    }
}
