using UiPath.Project;
using UiPath.Studio.Contracts.Publish;

namespace UiPath.Studio.App.Publish
{
    /// <summary>The version rules that the process, library, objects and template kinds share.</summary>
    public class ProjectVersionService : IProjectVersionService
    {
        /// <summary>Their patch field moves (Major.Minor.Patch).</summary>
        public ProjectVersionMode GetVersionMode(PublishSettings settings) => ProjectVersionMode.Semver;
    }
}
