using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes
{
    /// <summary>
    /// What every workflow project factory needs, handed in as one object so that the factories'
    /// constructors stay the same when it grows.
    /// </summary>
    public class BaseWorkflowProjectFactoryEnvironment
    {
        public BaseWorkflowProjectFactoryEnvironment(IExtendedFileSystem fileSystem, IProfile currentProfile)
        {
            FileSystem = fileSystem;
            CurrentProfile = currentProfile;
        }

        public IExtendedFileSystem FileSystem { get; }

        /// <summary>The studio profile the project is opened in.</summary>
        public IProfile CurrentProfile { get; }
    }
}
