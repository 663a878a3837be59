using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.Commands
{
    /// <summary>How the open project is closed: with force, unsaved changes are not asked about.</summary>
    public class CloseProjectOptions
    {
        public CloseProjectOptions(bool force)
        {
            Force = force;
        }

        public bool Force { get; }
    }

    /// <summary>
    /// The studio's open and close commands: closing the open project (false when the user
    /// cancels), and opening a project file or any path the studio opens.
    /// </summary>
    public interface IOpenCloseCommandsService
    {
        Task<bool> TryCloseCurrentProject(CloseProjectOptions options = null);

        Task OpenProjectFromPath(string projectFilePath);

        Task OpenPath(string path);

        IProject GetOpenedProject();
    }
}

namespace UiPath.Studio.App.Desktop.Commands
{
    /// <summary>Opens a project from what to open: the project file at the information's path.</summary>
    public static class OpenCloseCommandsServiceExtensions
    {
        public static Task OpenProjectAsync(this IOpenCloseCommandsService service, OpenInformation information)
        {
            return service.OpenProjectFromPath(information.Path);
        }
    }
}
