using UiPath.Project;

namespace UiPath.Studio.Contracts.Publish
{
    /// <summary>How a project kind's version moves on publish; registered once per kind, by name.</summary>
    public interface IProjectVersionService
    {
        /// <summary>How the version of a publish with these settings moves.</summary>
        ProjectVersionMode GetVersionMode(PublishSettings settings);
    }
}
