namespace UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;

/// <summary>
/// Where the kinds of project that the template project wizard offers are registered.
/// </summary>
public interface ITemplateProjectRepository
{
    void Register(ITemplateProjectDescription template);
}
