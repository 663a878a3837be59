/*
 * Maps a Git file status to an icon name: unchanged and modified files get their own icons, and
 * every other status falls back to the shared base mapping.
 */
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Services.UI;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    internal class GitStatusIconService : StatusIconService
    {
        public GitStatusIconService(IResourceIconsService resourceIconsService)
            : base(resourceIconsService)
        {

        }

        /// <summary>
        /// Change lists reuse the file-tree mapping, so both views show the same icon for a status.
        /// </summary>
        protected override string GetChangeIconName(Status itemStatus)
        {
            return GetFileTreeIconName(itemStatus);
        }

        protected override string GetFileTreeIconName(Status itemStatus)
        {
            switch (itemStatus)
            {
                case Status.Unchanged:
                    return "VCS_UnmodifiedIcon";

                case Status.Modified:
                    return "VCS_EditedIcon";

                default:
                    return base.GetFileTreeIconName(itemStatus);
            }
        }
    }
}
