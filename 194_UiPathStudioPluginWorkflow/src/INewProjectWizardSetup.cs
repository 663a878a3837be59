/*
 * Contract for preparing and applying a project template against the new-item wizard's model, and
 * for supplying a default project folder.
 */
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

namespace UiPath.Studio.Plugin.Workflow
{
    public interface INewProjectWizardSetup
    {        
        void Setup(ProjectTemplate projectTemplate, INewItemWizardViewModel wizardModel);

        void Apply(ProjectTemplate projectTemplate, INewItemWizardViewModel wizardModel);

        string GetDefaultProjectFolder();
    }
}
