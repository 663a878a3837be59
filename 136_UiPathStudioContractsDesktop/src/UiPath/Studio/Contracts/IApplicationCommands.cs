using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The application's own commands that plug-ins run: opening and closing a project.
    /// </summary>
    public interface IApplicationCommands
    {
        IApplicationCommand CloseProjectCommand { get; }

        /// <summary>Takes an <see cref="ApplicationOpenFileArgs"/> or an <see cref="ApplicationBrowseFolderArgs"/>.</summary>
        IApplicationCommand OpenCommand { get; }

        /// <summary>Opens the project's settings, on the page that the parameter names.</summary>
        IApplicationCommand OpenProjectSettingsCommand { get; }
    }

    /// <summary>
    /// An application command that may run asynchronously; <see cref="Task"/> is the run started by
    /// the last <c>Execute</c>, null when none was started.
    /// </summary>
    public interface IApplicationCommand : ICommandBase
    {
        Task Task { get; }

        Task ExecuteAsync(object parameter = null);
    }

    /// <summary>Opens the project file at the path.</summary>
    public class ApplicationOpenFileArgs
    {
        public ApplicationOpenFileArgs(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }

    /// <summary>Lets the user pick a project in the folder.</summary>
    public class ApplicationBrowseFolderArgs
    {
        public ApplicationBrowseFolderArgs(string folderPath)
        {
            FolderPath = folderPath;
        }

        public string FolderPath { get; }
    }
}
