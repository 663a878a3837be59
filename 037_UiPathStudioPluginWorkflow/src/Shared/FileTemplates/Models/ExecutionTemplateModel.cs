namespace UiPath.Studio.Plugin.Workflow.Shared.FileTemplates.Models
{
    /// <summary>
    /// An execution template set on a workflow (a workflow that the workflow runs inside of).
    /// </summary>
    public class ExecutionTemplateModel
    {
        /// <summary>
        /// The template's path (a packaged template's ends with its type name after a ';'); null
        /// when the template is cleared.
        /// </summary>
        public string TemplatePath { get; set; }
    }
}
