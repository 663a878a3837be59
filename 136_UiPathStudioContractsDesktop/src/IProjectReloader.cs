using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Desktop
{
    public interface IProjectReloader
    {
        Task SaveDocumentsAsync();
        /// <summary>
        /// Saving the project first is the default; pass false to reload without saving. Reloading from
        /// disk reads the project file again instead of the open copy.
        /// </summary>
        Task ReloadAsync(bool saveProject = true, bool reloadFromDisk = false);
    }
}
