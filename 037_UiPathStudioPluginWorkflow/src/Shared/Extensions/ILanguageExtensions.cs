namespace UiPath.Studio.Plugin.Workflow.Shared.Extensions
{
    /// <summary>
    /// The rules of a workflow's expression language that the designer checks names against.
    /// </summary>
    public interface ILanguageExtensions
    {
        /// <summary>Whether the name can name a variable or argument in the language.</summary>
        bool IsValidIdentifier(string name);
    }
}
