/*
 * Base for leaf items of the resource tree that take their name from an IResource and build their
 * tooltip text from its name and description.
 */
using UiPath.Studio.Orchestrator.Common.Models;
using UiPath.Studio.Orchestrator.LocalizationResources;

namespace UiPath.Studio.Orchestrator.Common.ViewModels
{
    public abstract class ResourceViewModel<TItem> : TreeItemViewModel<TItem>, ITreeLeafViewModel
    {
        private readonly IResource _resource;

        protected ResourceViewModel(
            ITreeNodeViewModel parent,
            IResource resource)
            : base(parent, resource?.Name)
        {
            _resource = resource;
        }

        public virtual string Details => null;

        /// <summary>
        /// Uses the tooltip format with Name and the description when the description has
        /// non-whitespace text, and otherwise just Name.
        /// </summary>
        public virtual string Description => !string.IsNullOrWhiteSpace(_resource?.Description) 
            ? string.Format(strings.Resources_TooltipFormat, Name, _resource.Description) 
            : Name;
    }
}
