using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;

/// <summary>
/// The wizard that makes a template project: it exports a project as a template, and runs to
/// pick the template a new template project is made from.
/// </summary>
public interface ITemplateProjectWizard
{
    bool CanExportAsTemplate(IProject project);

    Task ExportAsTemplate(IProject project);

    /// <summary>The template picked; null when the wizard was cancelled.</summary>
    IProjectTemplate Run();
}
