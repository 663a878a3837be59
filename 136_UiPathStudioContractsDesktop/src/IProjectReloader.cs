using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Desktop
{
    public interface IProjectReloader
    {
        Task SaveDocumentsAsync();
        /// <summary>
        /// Saving the project first is the default; pass false to reload without saving.
        /// </summary>
        Task ReloadAsync(bool saveProject = true);
    }
}
