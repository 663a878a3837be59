/*
 * Prompter that shows a prompt for a project template and returns nothing.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

namespace UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard
{
    public interface ICustomProjectTemplatePrompt : IPrompter
    {
        void Prompt(ProjectTemplate projectTemplate);
    }
}
