using System.Windows.Input;

namespace UiPath.Studio.Entities.Desktop.Installer.Services
{
    /// <summary>
    /// Brings the entities of the store into the open project.
    /// </summary>
    public interface IEntitiesManager
    {
        /// <summary>Adds the named entities (a string array) to the project.</summary>
        ICommand AddCommand { get; }

        /// <summary>Opens the installation of the store's entities; takes the names to preselect.</summary>
        ICommand InstallCommand { get; }
    }
}
