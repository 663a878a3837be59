/*
 * Service lookup for source control. It hands out file badges, context menus, the access command
 * factory and the item status service, and it accepts registrations of status listeners and change
 * group services.
 */
using System.IO.Abstractions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface ISourceControlServiceRepository : IServiceRepository
    {
        IBadgeService<FileSystemInfoBase> GetFileBadgeService();

        IActionUiService<FileSystemInfoBase> GetContextMenuService();

        IAccessCommandFactory GetAccessCommandFactory();

        IItemStatus GetItemStatusService();

        void RegisterStatusListener(ISourceControlStatusListener listener);

        void RegisterChangeGroupService(IChangeGroupService service);
    }
}
