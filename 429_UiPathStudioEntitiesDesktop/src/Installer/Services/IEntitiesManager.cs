using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Entities.Desktop.Installer.Services
{
    /// <summary>
    /// Brings the entities of the store into the open project.
    /// </summary>
    public interface IEntitiesManager
    {
        /// <summary>Adds the named entities (a string array) to the project.</summary>
        ICommandBase AddCommand { get; }

        ICommandBase RemoveCommand { get; }

        /// <summary>Opens the installation of the store's entities; takes the names to preselect.</summary>
        ICommandBase InstallCommand { get; }

        ICommandBase UninstallCommand { get; }

        ICommandBase RepairCommand { get; }

        ButtonDescription ImportButtonDescription { get; }
    }
}
