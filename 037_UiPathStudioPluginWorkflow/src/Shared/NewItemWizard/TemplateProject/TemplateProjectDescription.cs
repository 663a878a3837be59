using UiPath.Project.ProjectData;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

namespace UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;

/// <summary>
/// A kind of project offered by the template project wizard, named and typed by its registrar;
/// the rest is set as needed.
/// </summary>
public class TemplateProjectDescription : ITemplateProjectDescription
{
    public TemplateProjectDescription(string name, OutputType outputType, ProjectProfile projectProfile)
    {
        Name = name;
        ProjectOutputType = outputType;
        ProjectProfile = projectProfile;
    }

    public string Name { get; }

    public OutputType ProjectOutputType { get; }

    public ProjectProfile ProjectProfile { get; }

    public ProjectTemplate Template { get; set; }

    public string TemplateId { get; set; }

    public string ProjectName { get; set; }

    public string ProjectDescription { get; set; }

    public string WizardTitle { get; set; }

    public string WizardDescription { get; set; }
}
