using UiPath.Project.ProjectData;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

namespace UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;

/// <summary>
/// A kind of project that the template project wizard offers: the template it is made from (the
/// template itself, or its id), and the texts the wizard shows for it. A text left null takes
/// the template's own.
/// </summary>
public interface ITemplateProjectDescription
{
    string Name { get; }

    OutputType ProjectOutputType { get; }

    ProjectProfile ProjectProfile { get; }

    ProjectTemplate Template { get; }

    string TemplateId { get; }

    string ProjectName { get; }

    string ProjectDescription { get; }

    string WizardTitle { get; }

    string WizardDescription { get; }
}
