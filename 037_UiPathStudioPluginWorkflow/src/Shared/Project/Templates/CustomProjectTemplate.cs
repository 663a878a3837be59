/*
 * Marks a project template as user-defined. When it is handed a prompter that supports custom
 * templates, it asks that prompter to prompt for this template and returns true. It returns false
 * for any other prompter, leaving it unhandled.
 */
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Templates
{
    public class CustomProjectTemplate : ProjectTemplate
    {
        public const string WorkflowTemplateFilename = "template.json";

        public override bool IsUserDefined => true;

        public override bool TryHandlePrompter(IPrompter prompt)
        {
            if (prompt is ICustomProjectTemplatePrompt customTemplatePrompt)
            {
                customTemplatePrompt.Prompt(this);
                return true;
            }
            return false;
        }
    }
}
