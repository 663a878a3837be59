using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    /// <summary>
    /// A project node that the project's validation takes, unless it is marked ignored.
    /// </summary>
    public interface IValidatableProjectItem : IProjectItem
    {
        bool IsIgnored { get; }
    }

    /// <summary>
    /// A workflow file of a library project; it is always validated.
    /// </summary>
    public interface IWorkflowLibraryFileProjectItem : IProjectItem
    {
    }
}
