/*
 * Declares edit backup handling: conditional asynchronous creation, discarding, and asynchronous
 * restoring of a backup.
 */
namespace UiPath.Studio.ObjectBrowser.Services.Interfaces
{
    using System.Threading.Tasks;

    public interface IObjectBrowserEditBackupService
    {
        Task CreateBackupIfNecessary();

        void DiscardBackup();

        Task RestoreBackup();
    }
}
