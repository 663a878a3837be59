using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.ProjectPackager.Packager.Services
{
    public sealed class NoOpProjectReloader : IProjectReloader
    {
        //documents cannot be saved since they don't belong to any project
        public Task SaveDocumentsAsync() => Task.CompletedTask;

        /// <summary>
        /// Reload is a no-op that completes at once, whatever arguments are passed.
        /// </summary>
        public Task ReloadAsync(bool saveProject = true, bool reloadFromDisk = false) => Task.CompletedTask;
    }
}
