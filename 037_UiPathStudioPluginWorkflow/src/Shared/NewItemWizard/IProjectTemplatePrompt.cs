/*
 * Prompter for a project template whose Prompt returns a bool to the caller.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

namespace UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard
{
    public interface IProjectTemplatePrompt : IPrompter
    {
        bool Prompt(ProjectTemplate projectTemplate);
    }
}
