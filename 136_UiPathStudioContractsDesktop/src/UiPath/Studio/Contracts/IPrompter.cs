namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Asks the user what a new item's template needs (its name, its place).
    /// </summary>
    public interface IPrompter
    {
    }

    /// <summary>
    /// A template that a prompter completes before its item is created.
    /// </summary>
    public interface IPromptable
    {
        /// <summary>True when the prompter is of a kind the template takes and it completed the template.</summary>
        bool TryHandlePrompter(IPrompter prompt);
    }

    /// <summary>
    /// A promptable template created at a location (a folder of the project).
    /// </summary>
    public interface ILocationAwarePromptable : IPromptable
    {
        string Location { get; set; }
    }

    /// <summary>
    /// How prominently a template is offered.
    /// </summary>
    public enum TemplateDisplayPriority
    {
        Normal,
        High,
    }
}
