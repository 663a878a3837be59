using System.Windows.Media;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    /// <summary>To be inherited by each plugin so that they can return a correct mapping for their status/icon names</summary>
    public class StatusIconService : IStatusIconService
    {
        private readonly IResourceIconsService _resourceIconsService;
        public StatusIconService(IResourceIconsService resourceIconsService)
        {
            _resourceIconsService = resourceIconsService;
        }

        /// <inheritdoc />
        public DrawingImage GetChangeListIcon(Status itemStatus)
        {
            // Statuses without a change-list icon of their own fall through to the project
            // explorer icon names.
            return GetIcon(GetChangeIconName(itemStatus));
        }

        /// <inheritdoc />
        public DrawingImage GetProjectExplorerIcon(Status itemStatus)
        {
            return GetIcon(GetFileTreeIconName(itemStatus));
        }

        /// <summary>
        /// Returns the name of the icon resource matching the file status
        /// in the change-list.
        /// </summary>
        /// <param name="itemStatus">Status of the item</param>
        /// <returns>The name for matching icon</returns>
        protected virtual string GetChangeIconName(Status itemStatus)
        {
            switch (itemStatus)
            {
                // Uncontrolled items show as added in the change-list.
                case Status.NotControlled:
                case Status.Added: return "ItemAddedIcon";
                case Status.Edited: return "ItemEditedIcon";
                default: return GetFileTreeIconName(itemStatus);
            }
        }

        /// <summary>
        /// Returns the name of the icon resource matching the file status
        /// in the project explorer.
        /// </summary>
        /// <param name="itemStatus">Status of the item</param>
        /// <returns>The name for matching icon</returns>
        protected virtual string GetFileTreeIconName(Status itemStatus)
        {
            string iconName = null;

            switch (itemStatus)
            {
                // Uncontrolled and added items share the same explorer icon.
                case Status.NotControlled: iconName = "VCS_AddedIcon"; break;
                case Status.Added: iconName = "VCS_AddedIcon"; break;
                case Status.LocalEdited: iconName = "VCS_CheckedOutAndEditedIcon"; break;
                case Status.Deleted: iconName = "ItemDeletedIcon"; break;
                case Status.Renamed: iconName = "VCS_RenamedIcon"; break;
                case Status.LocalLock: iconName = "VCS_LockedIcon"; break;
                case Status.CheckedOut: iconName = "VCS_CheckedOutIcon"; break;
                case Status.Edited: iconName = "VCS_CheckedOutAndEditedIcon"; break;
                // ControlledHidden leaves the name null, which gives no icon, unlike unlisted
                // statuses, which get the locked icon.
                case Status.ControlledHidden: break;
                default: return "VCS_LockedIcon";
            }

            return iconName;
        }

        private DrawingImage GetIcon(string iconName)
        {
            // A null or empty name gives a null image rather than a resource lookup.
            if (string.IsNullOrEmpty(iconName))
            {
                return null;
            }

            return _resourceIconsService.GetDrawingImageFromKey(iconName);
        }
    }
}
