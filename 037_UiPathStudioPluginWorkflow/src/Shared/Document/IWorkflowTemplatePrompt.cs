namespace UiPath.Studio.Plugin.Workflow.Shared.Document
{
    /// <summary>
    /// Asks the user for what a new workflow made from a template needs (its name and place); the
    /// answers are left in the template's result.
    /// </summary>
    public interface IWorkflowTemplatePrompt
    {
        /// <summary>False when the prompt could not be shown; a cancelled prompt still returns true.</summary>
        bool Prompt(PromptableWorkflowTemplate workflowTemplate);
    }
}
