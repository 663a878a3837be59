/*
 * Leaf tree item for one entity field. Its details show the field's .NET type name, and its
 * description is shown only when it has visible text.
 */
using UiPath.DataService.Core.Models;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.Orchestrator.Common.ViewModels;
using UiPath.Studio.Orchestrator.LocalizationResources;

namespace UiPath.Studio.Orchestrator.Entities.ViewModels
{
    public class EntityFieldResourceViewModel : TreeItemViewModel<EntityField>, ITreeLeafViewModel
    {
        private readonly EntityField _resource;

        public EntityFieldResourceViewModel(ITreeNodeViewModel parent, EntityField resource)
            : base(parent, resource?.Name)
        {
            _resource = resource;
        }

        /// <summary>
        /// Unlike Name and Description, this dereferences the field directly, so it requires a
        /// non-null field.
        /// </summary>
        public string Details => _resource.GetDotNetTypeName();

        /// <summary>
        /// Blank or whitespace text gives null. There is no fallback to Name, unlike
        /// ResourceViewModel.
        /// </summary>
        public string Description => !string.IsNullOrWhiteSpace(_resource?.Description) ? _resource?.Description : null;
    }
}
