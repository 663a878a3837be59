/*
 * Base class for Orchestrator resource leaves in the tree. It takes the display name from the
 * wrapped IResource and derives the tooltip Description and FolderPath from it, tolerating a null
 * resource.
 */
using UiPath.Studio.Orchestrator.Common.Models;
using UiPath.Studio.Orchestrator.Desktop.LocalizationResources;
using IResource = UiPath.Studio.Orchestrator.Common.Models.IResource;

namespace UiPath.Studio.Orchestrator.Desktop.Common.ViewModels
{
    public abstract class ResourceViewModel<TItem> : TreeItemViewModel<TItem>, ITreeLeafViewModel
    {
        private readonly IResource _resource;

        protected ResourceViewModel(ITreeNodeViewModel parent, IResource resource)
            : base(parent, resource?.Name)
        {
            _resource = resource;
        }

        public virtual string Details => null;

        /// <summary>
        /// With a blank description the tooltip is just the name; otherwise the localized format
        /// combines the name and the description.
        /// </summary>
        public virtual string Description => string.IsNullOrWhiteSpace(_resource?.Description)
            ? Name
            : string.Format(strings.Resources_TooltipFormat, Name, _resource.Description);

        public virtual string FolderPath => _resource?.FolderPath;
    }
}
